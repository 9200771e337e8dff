/*
 * Lists items with their costs, five price levels and the margin of each level. ProfitReport
 * builds two boolean options in its constructor, and GetQuery reads them to shape the SQL text.
 * The first option picks plain Items or a composition-adjusted Items source. The second decides
 * whether discontinued items are filtered out. Refresh runs that query through ReportDataProvider
 * and maps each row by column position into ProfitReportData. If a table comes back, it replaces
 * the stored values, and then ReportRefreshed is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// One row per item: its code, description, net cost and cost, then a net price, a retail price
	/// and a margin for each of five levels.
	/// </summary>
	[ClassTranslation(31516)]
	public class ProfitReportData
	{		
		/// <summary>
		/// KeyId is the item's key. It renders as a link to the ItemBE with that key.
		/// </summary>
		[DisplayNameLocalized(35134)]//Código
		[ColumnWidth(200)]
		[EntityLinkCellTemplateAttribute(typeof(ItemBE))]
		[EntityType(typeof(ItemBE), "KeyId")]
		public string KeyId { get; set; }

		[DisplayNameLocalized(35135)]//Descripción
		[ColumnWidth(300)]
		public string Description { get; set; }

		/// <summary>
		/// NetCost comes from the item's PurchaseNetPrice. When composition costs are requested, it
		/// also includes the summed net cost of the item's components.
		/// </summary>
		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35285)]//Coste neto
		[ColumnWidth(120)]
		public decimal NetCost { get; set; }

		/// <summary>
		/// Cost comes from PurchasePrice, with component costs added when composition costs are
		/// requested. All five margins are computed against this value, not against NetCost.
		/// </summary>
		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35286)]//Coste
		[ColumnWidth(120)]
		public decimal Cost { get; set; }

		/// <summary>
		/// The net and retail prices of each level are copied unchanged from the item.
		/// </summary>
		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35287)]//Coste Neto 1
		public decimal NetPrice1 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35288)]//Precio 1
		public decimal RetailPrice1 { get; set; }

		/// <summary>
		/// Margin1 is computed in SQL as (RetailPrice1 / Cost - 1) * 100. For example, a cost of
		/// 8.00 and a retail price of 10.00 give 25. If either value is 0 or negative, the margin
		/// is 0.
		/// </summary>
		[PercentageCellTemplate] //Margen 1
		[DisplayNameLocalized(35289)]
		public decimal Margin1 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35290)]//Coste Neto 2
		public decimal NetPrice2 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35291)]//Precio 2
		public decimal RetailPrice2 { get; set; }

		/// <summary>
		/// Margins 2 to 5 follow the same formula and zero rule as Margin1, each using its own
		/// retail price.
		/// </summary>
		[PercentageCellTemplate] //Margen 2
		[DisplayNameLocalized(35292)]
		public decimal Margin2 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35293)]//Coste Neto 3
		public decimal NetPrice3 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35277)]//Precio 3
		public decimal RetailPrice3 { get; set; }

		[PercentageCellTemplate] //Margen 3
		[DisplayNameLocalized(35278)]
		public decimal Margin3 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35279)]//Coste Neto 4
		public decimal NetPrice4 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35280)]//Precio 4
		public decimal RetailPrice4 { get; set; }

		[PercentageCellTemplate] //Margen 4
		[DisplayNameLocalized(35281)]
		public decimal Margin4 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35282)]//Coste Neto 5
		public decimal NetPrice5 { get; set; }

		[AmountCellTemplate(true)]
		[DisplayNameLocalized(35283)]//Precio 5
		public decimal RetailPrice5 { get; set; }

		[PercentageCellTemplate] //Margen 5
		[DisplayNameLocalized(35284)]
		public decimal Margin5 { get; set; }
	}
	
	/// <summary>
	/// Runs the profit query and keeps the mapped rows in _values for the grid.
	/// </summary>
	[ClassTranslation(31217)]
	[ReportDataType(typeof(ProfitReportData))]
	public class ProfitReport : ReportBase
	{
		/// <summary>
		/// Columns are built once from ProfitReportData's attributes, so their order and captions
		/// follow that class.
		/// </summary>
		private ObservableCollection<Column> _columns;
		private List<ProfitReportData> _values = new List<ProfitReportData>();
		/// <summary>
		/// Neither option has a ParamHolder. Their values shape the SQL text in GetQuery and never
		/// appear in it as placeholders.
		/// </summary>
		private ReportParameter<bool> _includeCompositionCost;
		private ReportParameter<bool> _includeDiscontinuedItems;

		public ProfitReport()
		{
            _columns = Extensions.GetColumns(typeof(ProfitReportData));

			// When this option is set, GetQuery reads items from the composition-adjusted source,
			// which raises costs and lowers margins. For example, an item that costs 5.00, has
			// 10.00 of components and sells at 30.00 shows a margin of 100 instead of 500.
			_includeCompositionCost = new ReportParameter<bool>
			{
				Caption = Language.Translate(36971),//Calcular coste de composiciones:
				Name = "IncludeCompositionCost",
				CaptionWidth = 400,
			};

			// When this option is set, the Discontinued = 0 filter is not added.
			_includeDiscontinuedItems = new ReportParameter<bool>
			{
				Caption = Language.Translate(46066),//Calcular iítems descatalogados:
				Name = "IncludeDiscontinuedItems",
				CaptionWidth = 220,
			};

			// Both options sit in a single group so the parameter panel shows them together.
			ReportParameterGroup parameterGroup = new ReportParameterGroup("Parameters");
			parameterGroup.Parameters = new List<ReportParameter> { _includeCompositionCost, _includeDiscontinuedItems };
			ParameterGroups.Add(parameterGroup);
		}

        /// <summary>
        /// Names the column generator this report uses for its grid.
        /// </summary>
        public override string ColumnGenerator
        {
            get{return "columnGeneratorStyleWithWidth";}
        }
		
		public override string Name
		{
            get { return Language.Translate(31217); }//Cuenta de Resultados
		}

		public override IList Values 
		{
			get { return _values; }
		}

		/// <summary>
		/// The query and the mapping are not wrapped here. An exception from either leaves Refresh,
		/// so ReportRefreshed is not raised for that call.
		/// </summary>
		public override void Refresh()
		{
            DataTable dataTable;

            // Parameters are bound only when the report has any. The profit query itself contains
            // no placeholders.
            if (HasParameters())
            {                
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            // A null table leaves the previous values in place, but the event below still fires.
            if (dataTable != null)
            {
                _values = (List<ProfitReportData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, new EventArgs());
            }
        }		

		public override Type ValuesType 
		{
			get { return typeof(ProfitReportData); }
		}

		/// <summary>
		/// Builds the SQL from the two options. The items source goes in place of
		/// &lt;ItemsTable&gt;, and the discontinued filter is added to WhereClause.
		/// </summary>
		public override ReportQuery GetQuery()
		{
			// This derived table is used when composite costs are requested. It adds the summed
			// cost of each item's components to its own purchase prices. For example, components
			// of 2 × 3.00 and 1 × 4.00 add 10.00. The left join with Ifnull gives 0 for items
			// without a composition.
			string itemsTableCompositionCost = @"(select 
                                    Items.KeyId,
                                    Items.Description,
                                    Items.PurchaseNetPrice + Ifnull(ic.CompositionNetCost, 0) AS PurchaseNetPrice,
                                    Items.PurchasePrice + Ifnull(ic.CompositionCost, 0) AS PurchasePrice,
                                    Items.NetPrice1,
                                    Items.RetailPrice1,
                                    Items.NetPrice2,
                                    Items.RetailPrice2,
                                    Items.NetPrice3,
                                    Items.RetailPrice3,
                                    Items.NetPrice4,
                                    Items.RetailPrice4,
                                    Items.NetPrice5,
                                    Items.RetailPrice5,
                                    Items.Discontinued
                                From
                                    Items
                                        Left Join
                                    (select 
                                        ic.ItemKeyId,
                                            Sum((Ic.Quantity * Items.PurchaseNetPrice)) as CompositionNetCost,
                                            Sum((Ic.Quantity * Items.PurchasePrice)) as CompositionCost
                                    from
                                        ItemsComposition as IC
                                    inner join items ON ic.CompositionKeyId = Items.KeyId
                                    Group by ic.ItemKeyId) as IC ON Items.KeyId = ic.ItemKeyId) as Items";
			// The SQL ends with ReportQuery.WHERE_CLAUSE, and the filter is kept separately in
			// WhereClause. Each margin uses a CASE expression so that a zero cost never reaches
			// the division.
			ReportQuery query = new ReportQuery
			{                
                Sql = @"SELECT Items.KeyId, 
	                Items.Description,
	                Items.PurchaseNetPrice AS NetCost,
	                Items.PurchasePrice AS Cost,
	                Items.NetPrice1,
	                Items.RetailPrice1,
	                ( CASE  
		                WHEN (Items.PurchasePrice > 0 AND Items.RetailPrice1 > 0 )  THEN (Items.RetailPrice1 / Items.PurchasePrice - 1) * 100  
		                ELSE 0.000 
	                END )  AS Margin1,  
	                Items.NetPrice2,
	                Items.RetailPrice2,
	                ( CASE  
		                WHEN (Items.PurchasePrice > 0 AND Items.RetailPrice2 > 0 )  THEN (Items.RetailPrice2 / Items.PurchasePrice - 1) * 100 
		                ELSE 0.00
	                END )  AS Margin2, 
	                Items.NetPrice3,
	                Items.RetailPrice3,
	                ( CASE  
		                WHEN (Items.PurchasePrice > 0 AND Items.RetailPrice3 > 0 )  THEN (Items.RetailPrice3 / Items.PurchasePrice - 1) * 100  
		                ELSE 0.00
	                END )  AS Margin3, 
	                Items.NetPrice4,
	                Items.RetailPrice4,
	                ( CASE  
		                WHEN (Items.PurchasePrice > 0 AND Items.RetailPrice4 > 0 )  THEN (Items.RetailPrice4 / Items.PurchasePrice - 1) * 100  
		                ELSE 0.00
	                END )  AS Martgin4, 
	                Items.NetPrice5,
	                Items.RetailPrice5,
	                ( CASE  
		                WHEN (Items.PurchasePrice > 0 AND Items.RetailPrice5 > 0 )  THEN(( Items.RetailPrice5 / Items.PurchasePrice - 1) * 100 ) 
		                ELSE 0.00
	                END )  AS Margin5 
                FROM <ItemsTable> " + ReportQuery.WHERE_CLAUSE
                , DataTableName = "ProfitReport" 
            };

            // <ItemsTable> must be replaced in both branches, or the placeholder would reach the
            // database as literal SQL.
            if (_includeCompositionCost.Value)
            {
                // The composition source is aliased as Items and has the same column names, so the
                // outer SELECT and the filter work unchanged with either source.
                query.Sql = query.Sql.Replace("<ItemsTable>", itemsTableCompositionCost);                
            }
            else
            {
                query.Sql = query.Sql.Replace("<ItemsTable>", "Items");                
            }
			
            // Including discontinued items adds no condition. Only a space is appended, so
            // WhereClause gets no WHERE.
            if(_includeDiscontinuedItems.Value)
            {
                query.WhereClause += " ";
            }
            else
            {
                // Discontinued items are excluded unless the option is set. The filter refers to
                // the Items alias, which both sources provide.
                query.WhereClause += "  WHERE items.Discontinued = 0 ";
            }

            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

		/// <summary>
		/// Turns each table row into one ProfitReportData, reading the 19 columns by position. For
		/// a table with no rows, it returns an empty list.
		/// </summary>
		public override IList GetValuesFromDataTable(DataTable dataTable)
		{
			// The capacity is preset to the row count, since at most one entry is added per row.
			List<ProfitReportData> values = new List<ProfitReportData>(dataTable.Rows.Count);
			
            // Any failure while reading rows ends the loop and is passed on to the caller.
            try
            {
                // Columns are read by position, not by name. The SELECT order must stay KeyId,
                // Description, NetCost, Cost, then NetPrice, RetailPrice and Margin for levels 1
                // to 5.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dr = dataTable.Rows[i];
                            // A new object is created for every row, so values from one row never
                            // carry into the next.
                            ProfitReportData profitReport = new ProfitReportData();
                    
                    // The direct casts expect the provider to return string and decimal for these
                    // columns. A NULL leaves the property at its default: null or 0.
                    if (!dr.IsNull(0))
                        profitReport.KeyId = (string)dr[0];

                    if (!dr.IsNull(1))
                        profitReport.Description = (string)dr[1];

                    // The cost and price columns are unboxed as decimal. A value of any other
                    // boxed type would throw InvalidCastException and end the mapping.
                    if (!dr.IsNull(2))
                        profitReport.NetCost = (decimal)dr[2];

                    if (!dr.IsNull(3))
                        profitReport.Cost = (decimal)dr[3];

                    if (!dr.IsNull(4))
                        profitReport.NetPrice1 = (decimal)dr[4];

                    if (!dr.IsNull(5))
                        profitReport.RetailPrice1 = (decimal)dr[5];

                    // Position 6 is the computed margin of level 1. Level 2 continues at positions
                    // 7 to 9, and so on in groups of three.
                    if (!dr.IsNull(6))
                        profitReport.Margin1 = (decimal)dr[6];

                    if (!dr.IsNull(7))
                        profitReport.NetPrice2 = (decimal)dr[7];

                    if (!dr.IsNull(8))
                        profitReport.RetailPrice2 = (decimal)dr[8];

                    if (!dr.IsNull(9))
                        profitReport.Margin2 = (decimal)dr[9];

                    if (!dr.IsNull(10))
                        profitReport.NetPrice3 = (decimal)dr[10];

                    if (!dr.IsNull(11))
                        profitReport.RetailPrice3 = (decimal)dr[11];

                    if (!dr.IsNull(12))
                        profitReport.Margin3 = (decimal)dr[12];

                    if (!dr.IsNull(13))
                        profitReport.NetPrice4 = (decimal)dr[13];

                    if (!dr.IsNull(14))
                        profitReport.RetailPrice4 = (decimal)dr[14];

                    if (!dr.IsNull(15))
                        profitReport.Margin4 = (decimal)dr[15];

                    if (!dr.IsNull(16))
                        profitReport.NetPrice5 = (decimal)dr[16];

                    if (!dr.IsNull(17))
                        profitReport.RetailPrice5 = (decimal)dr[17];

                    if (!dr.IsNull(18))
                        profitReport.Margin5 = (decimal)dr[18];                    

                    // Every row adds exactly one entry, even when all its columns are NULL, so the
                    // list matches the row count.
                    values.Add(profitReport);
                }
            }
            catch (Exception)
            {
                // A bare throw passes the original exception on with its stack trace unchanged.
                throw;
            }            

            return values;
		}

        /// <summary>
        /// values must be a List&lt;ProfitReportData&gt;. Any other IList throws
        /// InvalidCastException, and a null is stored as null.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<ProfitReportData>)values;
        }

        public override string ReportGuid
        {
            get { return "1D810670-3D84-40AC-97BE-5DB96D2D024F"; }
        }        
	}
}
