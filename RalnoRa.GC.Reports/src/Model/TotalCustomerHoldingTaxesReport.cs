/*
 * Builds a report of holding taxes totalled per customer and per holding-tax rate, over a date
 * range and a customer key range. The constructor sets up two parameter groups and reads the
 * column set from TotalCustomerHoldingTaxesData. Refresh copies each parameter's Value into
 * ParamValue, runs the SQL from GetQuery with those groups through ReportDataProvider, maps the
 * returned DataTable by column position in GetValuesFromDataTable and then raises ReportRefreshed.
 * The SQL merges DocumentsHeaders and DocHeadersManual, signs each amount by the document type's
 * CashierFlow and sums it per customer and rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// ReportDataType names the same row class that ValuesType returns and that
    /// GetValuesFromDataTable builds, so all three have to change together.
    /// </summary>
    [ReportDataType(typeof(TotalCustomerHoldingTaxesData))]
    [ClassTranslation(31224)] // Total de Impostos de Retenção por Cliente
    public class TotalCustomerHoldingTaxesReport : ReportBase
    {
        /// <summary>
        /// Only the day part reaches SQL: Refresh formats Value as yyyy-MM-dd, and the filter
        /// compares DATE(CloseDate) against both bounds inclusively.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Compared inclusively against EntityKeyId; Refresh passes Value to ParamValue
        /// unformatted.
        /// </summary>
        private ReportParameterLookup<string, Entity> _customerInitial;
        private ReportParameterLookup<string, Entity> _customerFinal;
        private ObservableCollection<Framework.Column> _columns;

        /// <summary>
        /// Starts empty, so Values returns an empty list before the first Refresh; the whole list
        /// is replaced on each Refresh that gets a table, or by SetValues.
        /// </summary>
        private List<TotalCustomerHoldingTaxesData> _values = new List<TotalCustomerHoldingTaxesData>();

        public TotalCustomerHoldingTaxesReport()
        {
            SetupParams();
            // Built once here and returned by Columns on every call.
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(TotalCustomerHoldingTaxesData));
        }

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        private void SetupParams() 
        {
            // The defaults span the first day of the current year to the current moment.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Utils.Localization.Language.Translate(32989), // Data Inferior
                Caption = Utils.Localization.Language.Translate(32970), // Data Inicial
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Utils.Localization.Language.Translate(32990), // Data Superior
                Caption = Utils.Localization.Language.Translate(32971), // Data Final
                Value = DateTime.Now,
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            // The default bounds depend on SortCustomerKeyIdAsNumber: "0" to "999999999" when it
            // is set, otherwise "A" to "ZZZZZZZZZ".
            _customerInitial = new ReportParameterLookup<string, Entity>()
            {
                Name = "InitialCustomer",
                Caption = Utils.Localization.Language.Translate(33019), // Cliente Inicial
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "0" : "A",
                ParamHolder = "@p_customerInitial",
                Dynamic = false
            };

            _customerFinal = new ReportParameterLookup<string, Entity>()
            {
                Name = "FinalCustomer",
                Caption = Utils.Localization.Language.Translate(33020), // Cliente Final
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
                ParamHolder = "@p_customerFinal",
                Dynamic = false
            };

            ReportParameterGroup mainGroup = new ReportParameterGroup(Utils.Localization.Language.Translate(32972)) // Período
            {
                Parameters = new List<ReportParameter>()
            };
            mainGroup.Parameters.Add(_initialDate);
            mainGroup.Parameters.Add(_finalDate);
            // Refresh passes the whole ParameterGroups collection to ExecuteQuery along with the
            // query, whose WHERE clause uses the four ParamHolder names set above.
            ParameterGroups.Add(mainGroup);

            ReportParameterGroup ClientGroup = new ReportParameterGroup(Utils.Localization.Language.Translate(33021)) // Intervalo de Clientes
            {
                Parameters = new List<ReportParameter>()
            };
            ClientGroup.Parameters.Add(_customerInitial);
            ClientGroup.Parameters.Add(_customerFinal);
            ParameterGroups.Add(ClientGroup);
        }

        public override string Name => Utils.Localization.Language.Translate(31224); // Total de Impostos de Retenção por Cliente

        public override IList Values => this._values;

        public override void Refresh()
        {
            // These assignments come before ExecuteQuery because the groups handed to it carry
            // these parameters. The yyyy-MM-dd format drops the time, so the final date's default
            // of now is compared as today's date.
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");
            this._customerInitial.ParamValue = this._customerInitial.Value;
            this._customerFinal.ParamValue = this._customerFinal.Value;

            // GetQuery builds a new ReportQuery on every call.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            // On a null table the previous _values stay in place; the cast holds because
            // GetValuesFromDataTable builds a List<TotalCustomerHoldingTaxesData>.
            if (dataTable != null)
                this._values = (List<TotalCustomerHoldingTaxesData>) GetValuesFromDataTable(dataTable);

            // Raised whether or not new rows were loaded.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType => typeof(TotalCustomerHoldingTaxesData);

        public override ReportQuery GetQuery()
        {
            // The WHERE_CLAUSE marker ends each UNION ALL branch, so the filter sits in both
            // source selects before the rows are merged. The outer SUM adds TotalHoldingTaxes for
            // CashierFlow 1 and subtracts it for 2. Any other type, or a missing one (the LEFT
            // JOIN then gives NULL), adds 0.000. Example: one customer at rate 10 with a flow-1
            // document of 50.00 and a flow-2 document of 20.00 gets 30.00. Grouping by EntityKeyId
            // and HoldingTaxValue gives one row per customer per rate, so a customer taxed at two
            // rates shows twice.
            ReportQuery query = new ReportQuery
            {
                Sql = " Select " +
                      "     EntityKeyId," +
                      "    EntityDescription," +
                      "    EntityVat, " +
                      "	HoldingTaxValue, " +
                      "	SUM( CASE " +
                      "		 WHEN Doctype.CashierFlow = 1 THEN( View1.TotalHoldingTaxes ) " +
                      "		 WHEN Doctype.CashierFlow = 2 THEN( ( -1 )  *( View1.TotalHoldingTaxes )  ) " +
                      "		 ELSE 0.000 " +
                      "	END )  AS TotalHoldingTaxes from ( " +
                      "	Select " +
                      "  	DATE(CloseDate) AS CloseDate," +
                      "		EntityKeyId, " +
                      "		EntityDescription, " +
                      "        EntityVat, " +
                      "		HoldingTaxValue, " +
                      "		TotalHoldingTaxes, " +
                      "		DocumentTypeId " +
                      "	FROM " +
                      "		DocumentsHeaders as DB " +
                                ReportQuery.WHERE_CLAUSE  +
                      "	UNION ALL " +
                      "	Select " +
                      "  	DATE(CloseDate) AS CloseDate," +
                      "		EntityKeyId, " +
                      "		EntityDescription, " +
                      "        EntityVat, " +
                      "		HoldingTaxValue, " +
                      "		TotalHoldingTaxes, " +
                      "		DocumentTypeId " +
                      "	FROM " +
                      "		DocHeadersManual as DB " +
                                ReportQuery.WHERE_CLAUSE +
                      ") as View1 " +
                          " LEFT JOIN XConfigDocumentsTypes AS DocType " +
                "   		ON DocType.Id = View1.DocumentTypeId" +
                    "  GROUP BY EntityKeyId, HoldingTaxValue; "
            };

            // Both date bounds and both customer bounds are inclusive. HoldingTaxValue > 0 drops
            // documents without a holding-tax rate before anything is summed.
            query.WhereClause = "WHERE (    DATE( CloseDate ) >= " + _initialDate.ParamHolder + 
                                "	 AND " +
								" 	 DATE( CloseDate ) <= " + _finalDate.ParamHolder +
                                "    AND " +
                                "    HoldingTaxValue > 0 ) " +
                                    "AND (EntityKeyId >= " + _customerInitial.ParamHolder + " AND EntityKeyId <= " + _customerFinal.ParamHolder + ")";
            query.DataTableName = "TotalCustomerHoldingTaxesReport";
            return query;
        }

        public override ObservableCollection<Framework.Column> Columns => _columns;

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // The capacity is preset to the row count. Cells are read by index, so the order must
            // match the outer SELECT: key, description, VAT, rate, total.
            List<TotalCustomerHoldingTaxesData> values = new List<TotalCustomerHoldingTaxesData>(dataTable.Rows.Count);

            // Any cast failure stops the loop and is passed on to the caller.
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; ++i) 
                {
                    DataRow el = dataTable.Rows[i];
                    TotalCustomerHoldingTaxesData data = new TotalCustomerHoldingTaxesData();

                    // A NULL cell leaves the property at its default: null for strings, 0 for
                    // decimals.
                    if (!el.IsNull(0))
                        data.EntityKeyId = (string)el[0];

                    if (!el.IsNull(1))
                        data.EntityDescription = (string)el[1];

                    if (!el.IsNull(2))
                        data.EntityVat = (string)el[2];
                    
                    // Unboxing with (decimal) needs the cell to hold a decimal; a boxed double or
                    // other numeric type throws InvalidCastException.
                    if (!el.IsNull(3))
                        data.HoldingTaxValue = (decimal)el[3];

                    if (!el.IsNull(4))
                        data.TotalHoldingTaxes = (decimal)el[4];

                    values.Add(data);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return values;
        }

        public override void SetValues(IList values)
        {
            // Keeps the given list by reference; a non-null IList of any other type throws
            // InvalidCastException here.
            this._values = (List<TotalCustomerHoldingTaxesData>) values;
        }

        public override string ReportGuid => "E018CA91-8AB4-4C8F-BA82-2F3EA6CD74FC";
    }
}
