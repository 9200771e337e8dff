/*
 * Builds a report of purchase and sales totals grouped by each item's default supplier.
 * SetupParams, run from the constructor, registers the date range, item, tax mode and cost basis
 * parameters. GetQuery assembles SQL whose amount expressions depend on the tax flag and the cost
 * choice. Refresh runs that SQL through ReportDataProvider and turns the DataTable into
 * TotalPurchasesAndSalesData rows with GetValuesFromDataTable. _values is the shared state:
 * Refresh and SetValues replace it, and Values exposes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
	/// <summary>
	/// Report definition - Total purchases and sales per supplier
	/// </summary>
	[ClassTranslation(46398)]
	[ReportDataType(typeof(TotalPurchasesAndSalesData))]
	public class TotalPurchasesAndSalesReport : ReportBase
	{
        /// <summary>
        /// Built once in the constructor from the properties of TotalPurchasesAndSalesData and
        /// returned unchanged by Columns.
        /// </summary>
        private ObservableCollection<Framework.Column> _columns;

        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _cost;

        /// <summary>
        /// Tax flag read by GetQuery; it starts false, matching the default Value 0 of _taxes, and
        /// changes only when SelectionChanged fires.
        /// </summary>
        private bool _withTaxes;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

		/// <summary>
		/// Starts as an empty list so Values has rows to return before the first Refresh; it is
		/// replaced as a whole rather than edited.
		/// </summary>
		private List<TotalPurchasesAndSalesData> _values = new List<TotalPurchasesAndSalesData>();

		/// <summary>
		/// Default constructor
		/// </summary>
		public TotalPurchasesAndSalesReport()
		{
			// Parameters must exist before GetQuery or the tax handler run, since both dereference
			// the parameter fields without null checks.
			SetupParams();

            _columns = Extensions.GetColumns(typeof(TotalPurchasesAndSalesData));
		}

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        #region Parameters defintion
        private void SetupParams()
        {
            // The defaults span the calendar year current at construction time, from January 1 to
            // December 31.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            // Groups are added in order: dates, then item and tax mode, then cost basis. Refresh
            // passes ParameterGroups to ExecuteQuery along with the query.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)){
                                    Parameters = new List<ReportParameter>(2){
                                        _initialDate,
                                        _finalDate}});

            //Item values
            _item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = string.Empty,
                ParamHolder = "@p_item",
                Dynamic = false
            };

            //Taxes values
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)),
                    new KeyValuePair<int, string>(0, Language.Translate(32987))
                }
            };
            // Keeps _withTaxes in step with the list; without this subscription GetQuery would
            // always build the net-amount expressions.
            _taxes.SelectionChanged += TaxesTypeSelectionChanged;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _item,
                    _taxes
                }
            });

            // GetQuery compares this parameter's ParamValue with the string "0": "0" picks
            // AverageCostPrice, and any other value picks LastCostPrice.
            _cost = new ReportParameterList<int>
            {
                Name = "Cost",
                Caption = Language.Translate(39435),
                ParamHolder = "@cost",
                Value = 0,
                Dynamic = false,
                CaptionWidth = 120,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(0, Language.Translate(39436)), //Average cost
                    new KeyValuePair<int, string>(1, Language.Translate(39437))  //Last cost
                }
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(20091))
            {
                Parameters = new List<ReportParameter>
                {
                    _cost
                }
            });
        }
        #endregion Parameters definition

        #region Events
        private void TaxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Only key 1 turns taxes on; 0 or any other value gives false.
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// Report name
        /// </summary>
        public override string Name => Language.Translate(46398);

        /// <summary>
        /// Report values
        /// </summary>
        public override IList Values => _values;

		/// <summary>
		/// Refresh Report
		/// </summary>
		public override void Refresh()
		{
			// The SQL refers to parameters only by ParamHolder names such as @initialDate,
			// @finalDate and @p_item, and ParameterGroups is passed alongside them.
			DataTable report = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
			// On a null result _values keeps the previous rows, yet ReportRefreshed is still
			// raised below.
			if (report != null)
			{
				// The cast holds because GetValuesFromDataTable builds a List of
				// TotalPurchasesAndSalesData.
				_values = (List<TotalPurchasesAndSalesData>)GetValuesFromDataTable(report);
			}

			ReportRefreshed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary/>
		public override Type ValuesType => typeof(TotalPurchasesAndSalesData);

		/// <summary>
		/// Return the SQL query
		/// </summary>
		/// <returns> Returns the SQL query </returns>
		public override ReportQuery GetQuery()
		{
		    // Amounts use TotalAmount when taxes are on and TotalNetAmount otherwise, both
		    // multiplied by CurrencyRate. Each CASE branch rounds to 2 decimals before summing.
		    var withTaxesAmount = _withTaxes ? " documentsbodys.CurrencyRate * documentsbodys.TotalAmount " : " documentsbodys.CurrencyRate * documentsbodys.TotalNetAmount ";
            var amouontCost = _cost.ParamValue == "0" ? " documentsbodys.AverageCostPrice" : " documentsbodys.LastCostPrice";
            // With taxes, the unit cost is raised by TaxValue percent and rounded. For example,
            // rate 1, cost 10 and TaxValue 23 give round(10 * 1.23, 2) = 12.30, and the sales cost
            // sum then multiplies by Quantity and rounds again, so 3 units give 36.90. Without
            // taxes the unit cost is only multiplied by CurrencyRate.
            var costAmount = _withTaxes ? " round(documentsbodys.CurrencyRate * "+amouontCost+" * (1 + TaxValue / 100), 2) " : " documentsbodys.CurrencyRate * "+ amouontCost +" ";

            // The SELECT returns EntityKey, EntityName, QntPurchases, TotalPurchasesCost,
            // QntSales, TotalSalesCost and TotalSales, matching indexes 0 to 6 in
            // GetValuesFromDataTable. DocumentType 1 feeds the purchase sums and 0 feeds the sales
            // sums, with CashierFlow setting the sign in opposite ways for each; quantities count
            // only lines meeting the ItemType or ParentGuid condition. The end-date test wraps
            // CloseDate in date(), so the whole final day is included.
            ReportQuery query = new ReportQuery
                         {
                             //Query
                             Sql = @"select items.DefaultSupplierKeyId AS EntityKey, 
                               entities.Name AS EntityName, 
					    sum(case
                            when xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow = 1 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * documentsbodys.Quantity
	                        when xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow = 2 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then documentsbodys.Quantity
                            else 0.000
                        end) as QntPurchases,

	                     sum(case 
                            when xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow = 1 then - round(" + withTaxesAmount + @", 2)
	                        when xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow = 2 then round(" + withTaxesAmount + @",2)
	                    else 0
	                    end) as TotalPurchasesCost,
	                    sum(case 
                            when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 1 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then documentsbodys.Quantity
	                        when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 2 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * documentsbodys.Quantity
	                        else 0
	                        END) as QntSales,
	                    sum(case 
                            when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.Quantity *  " + costAmount + @" , 2)
	                        when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.Quantity *  " + costAmount + @" ,2)
	                        else 0
	                    END) as TotalSalesCost,
                        sum(case 
                            when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 1 then round( "+ withTaxesAmount + @", 2)
	                        when xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow = 2 then -round("+ withTaxesAmount + @",2)
	                        else 0
	                    END) as TotalSales
                      from documentsbodys
                             Inner Join
                            items ON documentsbodys.ItemKeyId = items.KeyId 
                        Inner Join
                            entities ON items.DefaultSupplierKeyId = entities.KeyId
                    	left join
                        xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId  
                " + ReportQuery.WHERE_CLAUSE + @"
                " + ReportQuery.OTHER_CLAUSES,

                             //Where Clause
                             WhereClause = @"WHERE documentsbodys.CloseDate >= date(" + _initialDate.ParamHolder + @") and date(documentsbodys.CloseDate) <= date(" + _finalDate.ParamHolder + ") ",

                             //Order By
                             OtherClauses = @"GROUP BY DefaultSupplierKeyId, entities.Name " +
                                            " ORDER BY DefaultSupplierKeyId",

                             //Datatable name
                             DataTableName = "TotalPurchasesAndSalesData",
                         };

            //Item
            if (!string.IsNullOrEmpty(_item.Value))
		    {
                // WhereClause is kept apart from Sql, which only carries the WHERE_CLAUSE marker,
                // so this filter can still be appended after construction. It is added only when
                // an item was chosen; otherwise all items count.
                query.WhereClause += @" AND documentsbodys.ItemKeyId = " + _item.ParamHolder;
            }

            return query;
		}

        /// <summary>
        /// Report columns
        /// </summary>
        public override ObservableCollection<Framework.Column> Columns => _columns;

        /// <summary>
        /// Values from DataTable
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
		{
            // Capacity equals the row count because each row yields one data object.
            var valuesFromDataTable = new List<TotalPurchasesAndSalesData>(dataTable.Rows.Count);

			// Any exception stops the loop and is passed on to the caller.
			try
			{
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					var row = dataTable.Rows[i];
					var traceabilityData = new TotalPurchasesAndSalesData();

					// Each column is copied only when it is not DBNull, so null sums leave the
					// property at its default. Columns 0 and 1 are cast directly, so they must
					// hold strings.
					if (!row.IsNull(0))
                    {
						traceabilityData.EntityKeyId = (string)row[0];
					}

					if (!row.IsNull(1))
					{
						traceabilityData.CustomerName = (string)row[1];
					}

					if (!row.IsNull(2))
					{
						traceabilityData.QuantityPurchases = Convert.ToDecimal(row[2]);
					}

					if (!row.IsNull(3))
					{
						traceabilityData.TotalCostPurchases = Convert.ToDecimal(row[3]);
					}

					if (!row.IsNull(4))
					{
						traceabilityData.QuantitySales = Convert.ToDecimal(row[4]);
					}

                    if (!row.IsNull(5))
                    {
                        traceabilityData.TotalCostSales = Convert.ToDecimal(row[5]);
                    }

                    if (!row.IsNull(6))
                    {
                        traceabilityData.TotalSales = Convert.ToDecimal(row[6]);
                    }

                    // Margins use only the sales figures, not the purchase totals. For example,
                    // TotalSales 150 and TotalCostSales 100 give a variation of 50, a CostMargin
                    // of 50 and a SalesMargin of 33.33…; a zero denominator skips that margin and
                    // leaves it unset.
                    decimal variation = traceabilityData.TotalSales - traceabilityData.TotalCostSales;

		            //Calculo da Margem de lucro
		            if (traceabilityData.TotalCostSales != 0)
		            {
		                traceabilityData.CostMargin = (variation /traceabilityData.TotalCostSales) * 100;
                    }

                    //Calculo da Margem de lucro
                    if (traceabilityData.TotalSales != 0)
                    {
                        traceabilityData.SalesMargin = (variation / traceabilityData.TotalSales) * 100;
                    }

					// Entity is attached only when the key is non-blank and present in
					// GlobalVars.GlobalDictionaryEntities; otherwise the row keeps just
					// EntityKeyId and CustomerName.
					if (!string.IsNullOrWhiteSpace(traceabilityData.EntityKeyId))
					{
						if (GlobalVars.GlobalDictionaryEntities.ContainsKey(traceabilityData.EntityKeyId))
						{
							traceabilityData.Entity = GlobalVars.GlobalDictionaryEntities[traceabilityData.EntityKeyId];
						}
					}

					valuesFromDataTable.Add(traceabilityData);
				}
			}
			catch (Exception)
			{
				throw;
			}

			return valuesFromDataTable;
		}

		/// <summary>
		/// Sets the values
		/// </summary>
		public override void SetValues(IList values)
		{
			// The direct cast requires a List of TotalPurchasesAndSalesData; any other IList
			// throws InvalidCastException.
			_values = (List<TotalPurchasesAndSalesData>)values;
		}

		/// <summary>
		/// Gets the report Guid
		/// </summary>
		public override string ReportGuid => "02F08234-E4BC-4F4A-A5E7-9D25830D6071";

        #endregion Events
    }
}
