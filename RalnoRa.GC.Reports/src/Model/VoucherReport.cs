/*
 * Builds a voucher report. The constructor registers a date range, a view option, an expiry filter
 * and a deletion filter in two parameter groups. GetQuery reads the current values of those
 * parameters and turns them into a SQL query over the Voucher table. GetValuesFromDataTable maps
 * each returned row to a VoucherReportData and attaches a Voucher entity built from the same row
 * by GetVoucher; SetValues then stores that list for Values. A menu button prints the selected
 * voucher together with its source document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class VoucherReport : ReportBase
    {
        /// <summary>
        /// Holds the list given to SetValues; Values returns it directly, so it is null until
        /// SetValues runs.
        /// </summary>
        private List<VoucherReportData> _values;

        private ReportParameter<Framework.Date> _initialDate;
        private ReportParameter<Framework.Date> _finalDate;
        /// <summary>
        /// Null means no deletion filter; GetQuery writes true or false straight into the
        /// WhereClause text.
        /// </summary>
        private ReportParameter<bool?> _deleted;
        /// <summary>
        /// Has no ParamHolder; GetQuery writes the expiry condition inline instead.
        /// </summary>
        private ReportParameter<bool?> _expired;
        /// <summary>
        /// 0 applies no filter, 1 keeps fully spent vouchers, 2 keeps vouchers with balance left.
        /// </summary>
        private ReportParameterList<int> _viewOption;

        public VoucherReport() : base()
        {
            AutoGenerate = true;

            //General
            DateTime initialDate = DateTime.Today.AddMonths(-3);
            _initialDate = new ReportParameter<Date> { Name = "InitialDate", Description = Language.Translate(36920), Caption = Language.Translate(36920), ParamHolder = "@initialDate", Value = new Date(initialDate.Year, initialDate.Month,1), Dynamic = false, ShowOnWidget = true };
            // The end defaults to today, so the default window is the three previous months plus
            // the current month so far.
            _finalDate = new ReportParameter<Date> { Name = "FinalDate", Description = Language.Translate(36921), Caption = Language.Translate(36921), ParamHolder = "@finalDate", Value = new Date(Date.Today.Year, Date.Today.Month, Date.Today.Day), Dynamic = false, ShowOnWidget = true };

            // The general group holds the date range and is added to ParameterGroups before the
            // specific group.
            var general = new ReportParameterGroup(Language.Translate(33582))
            {
                Parameters = new List<ReportParameter>()
            };
            general.Parameters.Add(_initialDate);
            general.Parameters.Add(_finalDate);
            ParameterGroups.Add(general);

            // The option values 0, 1 and 2 are matched literally in GetQuery, so reordering this
            // list changes the filtering.
            _viewOption = new ReportParameterList<int>
            {
                Name = "viewOption",
                Description = Language.Translate(43339),
                Caption = Language.Translate(43340),
                Value = 0,
                ValueList = new List<KeyValuePair<int, string>>(){
                     new KeyValuePair<int, string> (0, Language.Translate(41757)),
                     new KeyValuePair<int, string> (1, Language.Translate(43341)),
                     new KeyValuePair<int, string> (2, Language.Translate(43342))
                }
            };

            // Null includes both expired and unexpired vouchers.
            _expired = new ReportParameter<bool?> { Name = "expired", Description = Language.Translate(43343), Caption = Language.Translate(43343), Value = null, Dynamic = false, ShowOnWidget = true };
            _deleted = new ReportParameter<bool?> { Name = "Deleted", Description = Language.Translate(43133), Caption = Language.Translate(43133), ParamHolder = "@deleted", Value = null, Dynamic = false, ShowOnWidget = true };

            var specific = new ReportParameterGroup(Language.Translate(1014))
            {
                Parameters = new List<ReportParameter>()
            };
            specific.Parameters.Add(_viewOption);
            specific.Parameters.Add(_expired);
            specific.Parameters.Add(_deleted);

            ParameterGroups.Add(specific);
        }
        public override string Name { get { return Language.Translate(43350); } }
        public override IList Values { get { return _values; } }
        public override Type ValuesType { get { return typeof(VoucherReportData); } }

        public override ReportQuery GetQuery()
        {
            //Deleted
            string _deleteQuery = _deleted.Value != null ? (_deleted.Value.GetValueOrDefault() ? " AND Deleted " : " AND !Deleted ") : string.Empty;

            // The Sql ends in ReportQuery.WHERE_CLAUSE, while the filters are kept apart in
            // WhereClause so the steps below can extend it. date() strips the time of day, so both
            // date bounds are inclusive whole days.
            var query = new ReportQuery()
            {
                Sql = @"SELECT
	                        Guid,
	                        DocGuid,
                            DocTypeId,
                            DocSerieId,
                            DocNumber,
	                        CreationDate,
                            UsageDate,
	                        ExpirationDate,
	                        TotalValue,
	                        SpentValue,
	                        CurrencyId,
	                        CurrencyRate,
                            Deleted
                        FROM
                            Voucher
                        " + ReportQuery.WHERE_CLAUSE,

                WhereClause = @"
                        where date(CreationDate) >= @initialDate and date(CreationDate) <= @finalDate " + _deleteQuery + @"
                    ",
                OtherClauses = "",

                DataTableName = "Voucher"
            };

            // Example: with TotalValue 50 and SpentValue 20, option 2 keeps the row and option 1
            // drops it. At 50 and 50, only option 1 or option 0 keeps it.
            if (_viewOption.Value == 1)
                query.WhereClause += " and TotalValue=SpentValue ";
            else if (_viewOption.Value == 2)
                query.WhereClause += " and SpentValue<TotalValue ";

            // The condition is compared with the database's Now(). A voucher expiring at exactly
            // that instant matches neither true nor false, and a null ExpirationDate fails both
            // comparisons.
            if (_expired.Value == true)
                query.WhereClause += " and ExpirationDate<Now() ";
            else if (_expired.Value == false)
                query.WhereClause += " and ExpirationDate>Now() ";

            return query;
        }

        /// <summary>
        /// Each column is assigned only when it is not DBNull; otherwise the property keeps its
        /// default value. Values are parsed from their ToString text with Convert, so an empty
        /// table gives an empty list.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var ret = new List<VoucherReportData>();
            foreach (DataRow dr in data.Rows)
            {
                var matchVoucher = new VoucherReportData();
                if (!dr.IsNull("DocGuid"))
                    matchVoucher.DocGuid = Guid.Parse(dr["DocGuid"].ToString());
                if (!dr.IsNull("DocTypeId"))
                    matchVoucher.DocTypeId = Convert.ToInt32(dr["DocTypeId"].ToString());
                if (!dr.IsNull("DocSerieId"))
                    matchVoucher.DocSerieId = Convert.ToInt32(dr["DocSerieId"].ToString());
                if (!dr.IsNull("DocNumber"))
                    matchVoucher.DocNumber = Convert.ToInt32(dr["DocNumber"].ToString());
                if (!dr.IsNull("CreationDate"))
                    matchVoucher.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());
                if (!dr.IsNull("UsageDate"))
                    matchVoucher.UsageDate = Convert.ToDateTime(dr["UsageDate"].ToString());
                if (!dr.IsNull("ExpirationDate"))
                    matchVoucher.ExpirationDate = Convert.ToDateTime(dr["ExpirationDate"].ToString());
                if (!dr.IsNull("TotalValue"))
                    matchVoucher.TotalValue = Convert.ToDecimal(dr["TotalValue"].ToString());
                if (!dr.IsNull("SpentValue"))
                    matchVoucher.SpentValue = Convert.ToDecimal(dr["SpentValue"].ToString());
                if (!dr.IsNull("CurrencyId"))
                    matchVoucher.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString());
                if (!dr.IsNull("CurrencyRate"))
                    matchVoucher.CurrencyRate = Convert.ToDecimal(dr["CurrencyRate"].ToString());
                if (!dr.IsNull("Deleted"))
                    matchVoucher.Deleted = Convert.ToBoolean(dr["Deleted"].ToString());
                // The full Voucher entity is built from the same row. PrintSelectedVoucher uses it
                // later.
                matchVoucher.VoucherData = GetVoucher(dr);
                // Expired is computed against the local clock at load time, while the filter in
                // GetQuery uses the database clock.
                matchVoucher.Expired = matchVoucher.ExpirationDate < DateTime.Now;

                ret.Add(matchVoucher);
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds a Voucher entity from the row with IsNew set to false, so that it can be passed
        /// to the print request.
        /// </summary>
        private Voucher GetVoucher(DataRow dr)
        {
            var voucher = new Voucher { IsNew = false };

            Guid guid;
            // TryParse on a null or unparsable value yields Guid.Empty instead of throwing.
            // Guid.Parse in GetValuesFromDataTable, by contrast, throws.
            Guid.TryParse((dr.IsNull("Guid") ? null : dr["Guid"].ToString()), out guid);
            voucher.Guid = guid;
            Guid docGuid;
            Guid.TryParse((dr.IsNull("DocGuid") ? null : dr["DocGuid"].ToString()), out docGuid);
            voucher.DocGuid = docGuid;
            if (!dr.IsNull("DocTypeId"))
                voucher.DocTypeId = Convert.ToInt32(dr["DocTypeId"].ToString());
            if (!dr.IsNull("DocSerieId"))
                voucher.DocSerieId = Convert.ToInt32(dr["DocSerieId"].ToString());
            if (!dr.IsNull("DocNumber"))
                voucher.DocNumber = Convert.ToInt32(dr["DocNumber"].ToString());

            // Missing dates are set explicitly to DateTime.MinValue rather than left unassigned.
            if (!dr.IsNull("CreationDate"))
                voucher.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());
            else
                voucher.CreationDate = DateTime.MinValue;
            if (!dr.IsNull("ExpirationDate"))
                voucher.ExpirationDate = Convert.ToDateTime(dr["ExpirationDate"].ToString());
            else
                voucher.ExpirationDate = DateTime.MinValue;
            if (!dr.IsNull("UsageDate"))
                voucher.UsageDate = Convert.ToDateTime(dr["UsageDate"].ToString());
            else
                voucher.UsageDate = DateTime.MinValue;

            // Amounts go through the StringToDecimal extension instead of Convert.ToDecimal.
            if (!dr.IsNull("TotalValue"))
                voucher.TotalValue = dr["TotalValue"].ToString().StringToDecimal();
            if (!dr.IsNull("SpentValue"))
                voucher.SpentValue = dr["SpentValue"].ToString().StringToDecimal();
            if (!dr.IsNull("CurrencyId"))
                voucher.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString());
            else
                voucher.CurrencyId = 0;
            if (!dr.IsNull("CurrencyRate"))
                voucher.CurrencyRate = dr["CurrencyRate"].ToString().StringToDecimal();
            // The Deleted value is interpreted by DbUtil.GetBoolean together with the current
            // database's DbType.
            if (!dr.IsNull("Deleted"))
                voucher.Deleted = DbUtil.GetBoolean(Db.CurrentDatabase.DbType, dr["Deleted"]);

            // TypeEntity is set only when DocTypeId matches a configured document type; otherwise
            // it is left as it was.
            var docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id.Equals(voucher.DocTypeId));
            if (docType != null)
            {
                voucher.TypeEntity = docType;
            }
            return voucher;
        }

        /// <summary>
        /// The cast expects the List&lt;VoucherReportData&gt; that GetValuesFromDataTable returns;
        /// any other list type throws InvalidCastException.
        /// </summary>
        public override void SetValues(IList values) { _values = (List<VoucherReportData>)values; }

        #region IReportUI
        //Menu options
        public override bool HasMenuOptions { get { return true; } }
        /// <summary>
        /// Adds one print button, whose availability CanExecute decides.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            var menuGroup = new MenuGroup("Options", Language.Translate(4185));

            //Print
            menuGroup.AppendMenuButton(viewId, "bulkPrint", Language.Translate(43355), new CommandParameter("printVoucher"),
                "16x16/print.png", "32x32/print.png", PrintSelectedVoucher, null, CanExecute);

            return menuGroup;
        }

        /// <summary>
        /// Enabled only for the "printVoucher" action while a row is selected.
        /// </summary>
        bool CanExecute(CommandParameter param)
        {
            if (param.Action == "printVoucher" && SelectedItem != null)
                return true;

            return false;
        }
        void PrintSelectedVoucher(CommandParameter obj)
        {
            if (SelectedItem != null)
            {
                // The selected row is taken to be a VoucherReportData from this report.
                var voucher = (SelectedItem as VoucherReportData).VoucherData;

                //Load Document Layouts
                var pr = new LayoutProvider();
                // Loads the document layouts for Voucher before the print request is raised.
                pr.GetAll(typeof(Voucher), true, true, true);

                Entity doc = null;
                var docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == voucher.DocTypeId);
                // Document types with InvoiceType "DCP" are loaded by type, series and number
                // through the points-discount provider. All other types are loaded as sales
                // documents.
                if(docType != null && docType.InvoiceType == "DCP")
                {
                    var dr = new PointsDiscountDocumentProvider();
                    doc = dr.Get(voucher.DocTypeId, voucher.DocSerieId, voucher.DocNumber).Entity;
                }
                else
                {
                    var dr = new SalesDocumentProvider();
                    // The sales document is first looked up by DocGuid, then by type, series and
                    // number. If both lookups fail, the method returns without raising the print
                    // event.
                    var salesDoc = dr.Get<SalesDocument>(voucher.DocGuid);

                    if (salesDoc == null)
                        salesDoc = dr.Get<SalesDocument>(voucher.DocTypeId, voucher.DocSerieId, voucher.DocNumber);

                    if (salesDoc == null)
                        return;

                    doc = salesDoc.Entity;
                }

                // The voucher and its document are handed to GlobalVars.OnVoucherPrintRequest;
                // handlers of that event do the actual printing.
                var eventArgs = new VoucherPrintEventArgs(voucher, doc);
                GlobalVars.OnVoucherPrintRequest(this, eventArgs);
            }
        }
        #endregion
    }
}
