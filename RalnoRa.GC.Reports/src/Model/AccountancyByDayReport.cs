/*
 * Reports accountancy totals per day and document type. GetQuery unions a per-day,
 * per-document-type, per-tax query over document lines with a per-day query over document header
 * rounding values. GetValuesFromDataTable turns each row into an AccountancyByDayData, with the
 * shared amount fields filled by the base class, and then rebuilds the accountancy summary from
 * the same dates, document type and terminal. GetGenericReport pairs that summary with the rows. A
 * second row type, for totals per document series, is declared alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Reports.Accountancy;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Adds the day and the document type key and description to the common accountancy row fields.
    /// </summary>
    [ClassTranslation(31828)]
    public class AccountancyByDayData : GlobalAccountancyDataBase
    {
        [DisplayNameLocalized(14407)]
        public Date Date { get; set; }
        [DisplayNameLocalized(5041)]
        public string DocumentkeyId { get; set; }
        [DisplayNameLocalized(45712)]
        public string DocumentDescription { get; set; }
    }

    [ClassTranslation(31828)]
    [ReportDataType(typeof(AccountancyByDayData))]
    public class AccountancyByDayReport : GlobalAccountancyBase
    {
        #region Attributes
        /// <summary>
        /// Rows of the last read. Refresh replaces them when a table comes back, and SetValues
        /// replaces them directly.
        /// </summary>
        List<AccountancyByDayData> _values = new List<AccountancyByDayData>();
        #endregion

        #region Constructor
        public AccountancyByDayReport()
        {
            // Parameters are created before the columns are read.
            this.SetupParams(false);

            this._columns = Extensions.GetColumns(typeof(AccountancyByDayData));
        }
        #endregion

        #region Properties
        public override string Name
        {
            get { return Language.Translate(31828); }
        }

        public override IList Values
        {
            get { return this._values; }
        }

        public override Type ValuesType
        {
            get { return typeof(AccountancyByDayData); }
        }
        #endregion

        public override void Refresh()
        {
            DataTable table;
            // The parameter groups go to the provider only when the report has parameters;
            // otherwise the query runs without them.
            if (this.HasParameters())
            {
                table = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            }
            else
            {
                table = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery());
            }

            // A null table leaves both the previous rows and the previous summary in place, yet
            // ReportRefreshed still fires.
            if (table != null) this._values = (List<AccountancyByDayData>)this.GetValuesFromDataTable(table);

            if (this.ReportRefreshed != null) this.ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // Built once and placed in both halves of the union, so both filter the same document
            // types.
            string documentTypeWhereClause = this.GetDocumentTypeWhereClause();

            ReportQuery query = new ReportQuery();

            // The second part adds rounding values from document headers, which the line query
            // does not carry; HAVING drops days with no rounding value. Both parts must produce
            // the same columns in the same order for UNION ALL.
            query.Sql = $@"select
                        date(documentsbodys.CloseDate) as Date,
                        xconfigdocumentstypes.KeyId as DocTypeKeyId,
                        xconfigdocumentstypes.Description as DocDescription,
                        {MainQuerySelect}
                        {MainQueryJoins}
                        {ReportQuery.WHERE_CLAUSE}
						group by Date, DocTypeKeyId, TaxId

                        UNION ALL

                        SELECT
                        date(documentsheaders.CloseDate) as Date,
                        xconfigdocumentstypes.KeyId as DocTypeKeyId,
                        xconfigdocumentstypes.Description as DocDescription,
                        {RoundValueQuerySelect}
                        {RoundValueQueryJoins}
                        {GetRoundValueQueryWhere(_initialDate, _finalDate)}
                        {documentTypeWhereClause} {this.GetFilterTerminal("documentsheaders")}
                        GROUP BY Date, DocTypeKeyId
                        HAVING TotalNetAmount is not null

						order by Date, DocTypeKeyId, TaxId;";

            // Filters here go to the first part only; the second part builds its own from the same
            // dates, document type and terminal.
            query.WhereClause = $@"{GetMainQueryWhere(_initialDate, _finalDate)}
                                {documentTypeWhereClause} {this.GetFilterTerminal("documentsbodys")}";

            query.DataTableName = "AllDocumentsDetailsReportView";

            return query;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<AccountancyByDayData> valuesToReturn = new List<AccountancyByDayData>();

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    AccountancyByDayData element = new AccountancyByDayData();

                    // Cells are read by name, so the aliases Date, DocTypeKeyId and DocDescription
                    // must come out of both halves of the union. Field<T> throws
                    // InvalidCastException when the provider returns a different type for a
                    // column.
                    if (!row.IsNull("Date")) element.Date = row.Field<DateTime>("Date");
                    if (!row.IsNull("DocTypeKeyId")) element.DocumentkeyId = row.Field<string>("DocTypeKeyId");
                    if (!row.IsNull("DocDescription")) element.DocumentDescription = row.Field<string>("DocDescription");

                    // The base class's GetValuesFromDataRow fills the amount and tax fields from
                    // the same row.
                    this.GetValuesFromDataRow(row, element);

                    valuesToReturn.Add(element);
                }
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown, so no partial list reaches
                // the caller and the summary is not refilled.
                Console.WriteLine(e);
                throw;
            }
            // The summary header is refilled on every read, from the current dates, document type
            // and terminal.
            _accountancySummary = new AccountancySummary();
            _accountancySummary.Fill(this._initialDate.Value, this._finalDate.Value, this._documentType.Value, 0, this._terminal.Value);
            return valuesToReturn;
        }

        public override GenericReport GetGenericReport()
        {
            GenericReport<AccountancySummary, AccountancyByDayData> report = new GenericReport<AccountancySummary, AccountancyByDayData>();
            // Never hands null to the generic report; empty lists and a blank summary stand in.
            report.Details = this._values == null ? new List<AccountancyByDayData>() : this._values;
            report.Header = this._accountancySummary == null ? new AccountancySummary() : this._accountancySummary;
            return report;
        }

        public override void SetValues(IList values)
        {
            // Only a List<AccountancyByDayData> passes the cast. The summary is left as it was.
            this._values = (List<AccountancyByDayData>)values;
        }

        public override string ReportGuid
        {
            get { return "825C02E1-D9EA-45EB-A523-02B5346E6E32"; }
        }
    }

    /// <summary>
    /// Row type for totals grouped by document series, carrying the series id and description along
    /// with the document type key and description.
    /// </summary>
    [ClassTranslation(31829)]
    public class AccountancyByDocumentSerieData : GlobalAccountancyDataBase
    {
        [DisplayNameLocalized(30508)]
        public int SerieId { get; set; }
        [DisplayNameLocalized(20057)]
        public string SerieDescription { get; set; }
        [DisplayNameLocalized(5041)]
        public string DocumentkeyId { get; set; }
        [DisplayNameLocalized(45712)]
        public string DocumentDescription { get; set; }
    }
}
