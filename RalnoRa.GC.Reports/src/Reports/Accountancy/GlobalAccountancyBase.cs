/*
 * Builds the shared parameters and SQL fragments for accountancy reports that total document line
 * amounts per tax. SetupParams registers the date range, document type, optional series and
 * terminal parameters into ParameterGroups. The helper methods turn the chosen values into extra
 * where conditions that reference each parameter's placeholder, so the query must be run with
 * those placeholders bound. The query fragments sign amounts by the document type's cashier flow,
 * and GetValuesFromDataRow copies one result row into a GlobalAccountancyDataBase.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports.Accountancy
{
    public abstract class GlobalAccountancyBase : ReportBase
    {
        /// <summary>
        /// Left for subclasses to fill; Columns returns it as is.
        /// </summary>
        protected ObservableCollection<Column> _columns;
        protected ReportParameter<Date> _initialDate;
        protected ReportParameter<Date> _finalDate;

        protected AccountancySummary _accountancySummary = new AccountancySummary();
        protected ReportParameterList<int> _documentType;
        protected ReportParameterList<int> _terminal;
        protected ReportParameterList<int> _series;

        /// <summary>
        /// Group keys for the document type list; they must match the keys inserted in SetupParams,
        /// because GetDocumentTypeWhereClause compares the selected value against them. Any other
        /// value is treated as a real document type id.
        /// </summary>
        protected const int ALL = 0;
        protected const int SALES = -1;
        protected const int PURCHASES = -2;
        protected const int FISCAL_SALES = -3;

        #region Colunas

        /// <summary>
        /// Each line amount is rounded to two decimals before summing and signed by CashierFlow:
        /// flow 1 adds, flow 2 subtracts, anything else adds zero. For example, a 12.50 line with
        /// flow 1 and a 2.50 line with flow 2 sum to 10.00.
        /// </summary>
        internal static string MainQuerySelect => @"documentsbodys.TaxId as TaxId,
documentsbodys.TaxValue as TaxValue,
sum(case
    when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalNetAmount, 2)
    when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalNetAmount, 2)
    else 0
end) as TotalNetAmount,
sum(case
    when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalTaxAmount, 2)
    when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalTaxAmount, 2)
    else 0
end) as TotalTaxAmount,
sum(case
    when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalAmount, 2)
    when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalAmount, 2)
    else 0
end) as TotalAmount,
sum(case
    when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalHoldingTaxes, 2)
    when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalHoldingTaxes, 2)
    else 0
end) as TotalHoldingTaxValue";

        /// <summary>
        /// Only the final bound drops the time of day from CloseDate, so documents closed at any
        /// time on the final day are included. Rows with CashierFlow 0, TaxId 0 or items marked
        /// InformativeTax are excluded.
        /// </summary>
        internal static Func<ReportParameter<Date>, ReportParameter<Date>, string> GetMainQueryWhere = (initialDate, finalDate) => $@"where xconfigdocumentstypes.CashierFlow <> 0
                    and documentsbodys.TaxId <> 0
                    and items.InformativeTax = 0
                    and documentsbodys.CloseDate >= date({initialDate.ParamHolder})
                    and date(documentsbodys.CloseDate) <= date({finalDate.ParamHolder})";

        internal static string MainQueryJoins => @"from
    documentsbodys
        inner join 
    xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
        inner join
    documentsHeaders on documentsHeaders.guid = documentsbodys.documentGuid
        inner join
    items on documentsbodys.ItemKeyId = items.KeyId";

        /// <summary>
        /// Yields the same six columns as MainQuerySelect, with the tax fields fixed at 0, so
        /// header rounding adjustments can be read by GetValuesFromDataRow like tax rows and appear
        /// under TaxId 0.
        /// </summary>
        internal static string RoundValueQuerySelect => @"0 as TaxId,
0 as TaxValue,
sum(case
    when xconfigdocumentstypes.CashierFlow = 1 then round(documentsheaders.RoundValue, 2)
    when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsheaders.RoundValue, 2)
    else 0
end) as TotalNetAmount,
0 as TotalTaxAmount,
sum(case
    when xconfigdocumentstypes.CashierFlow = 1 then round(documentsheaders.RoundValue, 2)
    when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsheaders.RoundValue, 2)
    else 0
end) as TotalAmount,
0 as TotalHoldingTaxValue";

        internal static string RoundValueQueryJoins => @"FROM documentsheaders
INNER JOIN xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsheaders.DocumentTypeId";

        /// <summary>
        /// Same date rules as the main where clause, and it also skips headers whose RoundValue is
        /// 0, since those add nothing.
        /// </summary>
        internal static Func<ReportParameter<Date>, ReportParameter<Date>, string> GetRoundValueQueryWhere = (initialDate, finalDate) => $@"WHERE xconfigdocumentstypes.CashierFlow <> 0
                    AND documentsheaders.CloseDate >= date({initialDate.ParamHolder})
                    AND date(documentsheaders.CloseDate) <= date({finalDate.ParamHolder})
                    AND documentsheaders.RoundValue <> 0";

        #endregion

        /// <summary>
        /// Key 0 comes first and stands for all terminals; GetFilterTerminal adds no filter for it.
        /// </summary>
        protected List<KeyValuePair<int, string>> populateTerminal()
        {
            var lst = new List<KeyValuePair<int, string>>();
            lst.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));

            foreach (var ter in GlobalVars.GlobalListTerminals)
            {
                lst.Add(new KeyValuePair<int, string>(ter.Id, ter.Description));
            }

            return lst;
        }

        /// <summary>
        /// Must run before the where-clause helpers, because they read the parameters created here;
        /// with setupDocumentSeries false, _series stays null and GetSerieWhere cannot be used.
        /// </summary>
        protected virtual void SetupParams(bool setupDocumentSeries)
        {
            // The default range runs from one month before today up to today.
            _initialDate = new ReportParameter<Date> { Name = "InicialDate", Caption = Language.Translate(32970), Value = Date.Today.AddMonths(-1), ParamHolder = "@p_initialDate", Dynamic = false };
            _finalDate = new ReportParameter<Date> { Name = "FinalDate", Caption = Language.Translate(32971), Value = Date.Today, ParamHolder = "@p_finalDate", Dynamic = false };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialDate, _finalDate } });

            // Offers only document types of kind 0 or 1 with CashierFlow 1 or 2, matching the
            // DocumentType values 0 and 1 used by the sales and purchases filters.
            var documentTypes = GlobalVars.GlobalListXConfigDocumentsTypes.Where(x => (x.DocumentType == 0 || x.DocumentType == 1) && (x.CashierFlow == 1 || x.CashierFlow == 2)).Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();
            // The four group choices come before the real types, in the order all, sales, fiscal
            // sales, purchases; their keys are ALL, SALES, FISCAL_SALES and PURCHASES.
            documentTypes.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33072)));
            documentTypes.Insert(1, new KeyValuePair<int, string>(-1, Language.Translate(32974)));
            documentTypes.Insert(2, new KeyValuePair<int, string>(-3, Language.Translate(32974) + " " + Language.Translate(43042)));
            documentTypes.Insert(3, new KeyValuePair<int, string>(-2, Language.Translate(32975)));

            // Defaults to fiscal sales rather than to all documents.
            _documentType = new ReportParameterList<int> { Name = "DocumentType", Caption = Language.Translate(32976), ValueList = documentTypes, ParamHolder = "@p_documentType", Value = FISCAL_SALES, Dynamic = false };
            // Changing the document type refreshes the report immediately, and the series
            // parameter does the same.
            _documentType.PropertyChanged += (a, c) => { Refresh(); };

            #region Documents Series

            if (setupDocumentSeries)
            {
                // Series value 0 means all series, so GetSerieWhere then adds no condition.
                _series = new ReportParameterList<int>();
                _series.Caption = Language.Translate(37875);
                _series.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33093)));
                _series.ParamHolder = "@p_serieId";
                _series.Value = 0;

                foreach (var item in GlobalVars.GlobalListXConfigDocumentsSeries)
                {
                    _series.ValueList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
                }

                _series.PropertyChanged += (a, c) =>
                {
                    Refresh();
                };

                ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32977)) { Parameters = new List<ReportParameter> { _documentType, _series } });
            }

            #endregion
            else
            {
                ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32977)) { Parameters = new List<ReportParameter> { _documentType } });
            }

            #region Terminal

            // Value 0 selects the all-terminals entry from populateTerminal.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998),
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = 0,
                Dynamic = false,
                ValueWidth = 150,
                ValueList = populateTerminal()
            };

            _terminal.ViewType = ReportParameter.ParameterViewType.ComboBox;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33013)) { Parameters = new List<ReportParameter> { _terminal }, Orientation = ReportParameterGroup.ItemOrientation.Horizontal });

            #endregion
        }

        public override bool HasGenericReport { get { return true; } }

        public override object ReportSummaryData => _accountancySummary;

        public override ObservableCollection<Column> Columns => _columns;

        #region Helper Methods

        /// <summary>
        /// Returns a fragment that begins with " and", for appending to an existing where clause,
        /// or a single space for ALL. A specific type id is not inlined: the clause refers to the
        /// document type placeholder, which must be bound when the query runs.
        /// </summary>
        protected string GetDocumentTypeWhereClause()
        {
            string documentTypeFilter = " ";

            if (_documentType.Value == SALES)
            {
                documentTypeFilter = " and xconfigdocumentstypes.DocumentType = 0 ";
            }
            else if (_documentType.Value == FISCAL_SALES)
            {
                // Fiscal sales are sales documents limited to these invoice type codes.
                documentTypeFilter = " and xconfigdocumentstypes.DocumentType = 0 AND xconfigdocumentstypes.InvoiceType IN ('FS','FR','FT','NC','ND')";
            }
            else if (_documentType.Value == PURCHASES)
            {
                documentTypeFilter = " and xconfigdocumentstypes.DocumentType = 1 ";
            }
            else if (_documentType.Value != ALL)
            {
                documentTypeFilter = " and xconfigdocumentstypes.Id = " + _documentType.ParamHolder + " ";
            }

            return documentTypeFilter;
        }

        /// <summary>
        /// A value above 0 filters on the given table's TERMINAL column; 0, the all entry, and
        /// negative values add nothing.
        /// </summary>
        protected string GetFilterTerminal(string tableName)
        {
            return _terminal.Value > 0 ? " AND " + tableName + ".TERMINAL = " + _terminal.ParamHolder + " " : string.Empty;
        }

        /// <summary>
        /// Requires SetupParams(true) to have created _series.
        /// </summary>
        protected string GetSerieWhere(string tableName)
        {
            return _series.Value != 0 ? $" and {tableName}.SerieId = {_series.ParamHolder} " : string.Empty;
        }

        /// <summary>
        /// Skips null columns, leaving the property at its current value, which is 0 on a fresh
        /// object. Decimal columns are read with Field&lt;decimal&gt;, so the query must return
        /// them as decimal.
        /// </summary>
        protected void GetValuesFromDataRow(System.Data.DataRow dr, GlobalAccountancyDataBase data)
        {
            if (!dr.IsNull("TaxId"))
            {
                data.TaxId = dr.GetValueOrFallback<int>("TaxId");
            }

            if (!dr.IsNull("TaxValue"))
            {
                data.TaxValue = dr.Field<decimal>("TaxValue");
            }

            if (!dr.IsNull("TotalNetAmount"))
            {
                data.TotalNetAmount = dr.Field<decimal>("TotalNetAmount");
            }

            if (!dr.IsNull("TotalTaxAmount"))
            {
                data.TotalTaxAmount = dr.Field<decimal>("TotalTaxAmount");
            }

            if (!dr.IsNull("TotalAmount"))
            {
                data.TotalAmount = dr.Field<decimal>("TotalAmount");
            }

            if (!dr.IsNull("TotalHoldingTaxValue"))
            {
                // The query's TotalHoldingTaxValue column fills the TotalHoldingTaxAmount
                // property.
                data.TotalHoldingTaxAmount = dr.Field<decimal>("TotalHoldingTaxValue");
            }
        }

        #endregion
    }
}
