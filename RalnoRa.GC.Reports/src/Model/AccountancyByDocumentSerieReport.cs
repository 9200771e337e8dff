/*
 * Builds the accountancy report broken down by document serie and document type. Refresh runs the
 * SQL from GetQuery through the shared ReportDataProvider, passing the parameter groups when any
 * are set. GetValuesFromDataTable then turns each row into an AccountancyByDocumentSerieData and
 * refills the tax summary with the same date, type, serie and terminal filters. GetGenericReport
 * pairs the stored rows (detail) with that summary (header), so Refresh or SetValues must run
 * first for it to hold data.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils.Printing;
using RalnoRa.GC.Reports.Reports.Accountancy;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation("ReportAccountancyByDocTypeTitle")]
    [ReportDataType(typeof(AccountancyByDocumentSerieData))]
    public class AccountancyByDocumentSerieReport : GlobalAccountancyBase
    {
        public AccountancyByDocumentSerieReport()
        {
            SetupParams(true);
            this._columns = typeof(AccountancyByDocumentSerieData).GetColumns();
        }
        public override string Name
        {
            get
            {
                return Language.Translate("ReportAccountancyByDocTypeTitle");
            }
        }

        /// <summary>
        /// Starts as an empty list, so Values and GetGenericReport hold no rows rather than null
        /// before the first Refresh.
        /// </summary>
        private List<AccountancyByDocumentSerieData> _values = new List<AccountancyByDocumentSerieData>();
        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(AccountancyByDocumentSerieData);
            }
        }

        public override void Refresh()
        {
            DataTable myDataTable = null;

            if (HasParameters())
                myDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            else
                myDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            // When the provider returns no table, _values keeps the rows of the previous refresh,
            // yet ReportRefreshed is still raised below.
            if (myDataTable != null)
            {
                // The cast holds because GetValuesFromDataTable builds a List of this exact data
                // type.
                _values = (List<AccountancyByDocumentSerieData>)GetValuesFromDataTable(myDataTable);
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // Computed once and put into both halves of the union, so line totals and rounding
            // totals are filtered by the same document types.
            string docTypeWhere = GetDocumentTypeWhereClause();

            ReportQuery queryObject = new ReportQuery();

            // The first half sums document lines per document type, serie and tax, with its filter
            // held in WhereClause behind the ReportQuery.WHERE_CLAUSE marker. The second half adds
            // each serie's rounding amounts from document headers, filtered inline on header
            // columns, and HAVING drops groups whose TotalNetAmount is null. The final order keeps
            // one serie's rows together, sorted by document type and then tax.
            queryObject.Sql = @"select
                            documentsbodys.SerieId as SerieId,
							xconfigdocumentsseries.Description as SerieDescription,
							xconfigdocumentstypes.KeyId as DocTypeKeyId,
                            xconfigdocumentstypes.Description as DocDescription,
							" + MainQuerySelect + @"
                            " + MainQueryJoins + @"
								inner join
							xconfigdocumentsseries on xconfigdocumentsseries.Id = documentsbodys.SerieId
                                
                        " + ReportQuery.WHERE_CLAUSE + @"
						group by DocTypeKeyId, SerieId, TaxId
                        
                        UNION ALL

                        SELECT
                        documentsheaders.SerieId as SerieId,
                        xconfigdocumentsseries.Description as SerieDescription,
                        xconfigdocumentstypes.KeyId as DocTypeKeyId,
                        xconfigdocumentstypes.Description as DocDescription,
                        " + RoundValueQuerySelect + @"
                        " + RoundValueQueryJoins + @"
                        INNER JOIN xconfigdocumentsseries on xconfigdocumentsseries.Id = documentsheaders.SerieId                        
                        " + GetRoundValueQueryWhere(_initialDate, _finalDate) + @"
                        " + docTypeWhere + @" " + GetSerieWhere("documentsheaders") + @" " + GetFilterTerminal("documentsheaders") + @"
                        GROUP BY DocTypeKeyId, SerieId
                        HAVING TotalNetAmount is not null

						order by SerieId , DocTypeKeyId, TaxId;";

            // These are the same date, type, serie and terminal filters as the rounding half, but
            // aimed at the documentsbodys columns.
            queryObject.WhereClause = GetMainQueryWhere(_initialDate, _finalDate) + @"
                                  " + docTypeWhere + @" " + GetSerieWhere("documentsbodys") + @" " + GetFilterTerminal("documentsbodys");

            queryObject.DataTableName = "AllDocumentsDetailsReportView";

            return queryObject;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<AccountancyByDocumentSerieData> result = new List<AccountancyByDocumentSerieData>();

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    AccountancyByDocumentSerieData accountancyByItem = new AccountancyByDocumentSerieData();
                    // A null column leaves the property at its default: 0 for SerieId and null for
                    // the strings.
                    if (!row.IsNull("SerieId"))
                        accountancyByItem.SerieId = row.Field<Int32>("SerieId");
                    if (!row.IsNull("SerieDescription"))
                        accountancyByItem.SerieDescription = row.Field<String>("SerieDescription");
                    if (!row.IsNull("DocTypeKeyId"))
                        accountancyByItem.DocumentkeyId = row.Field<String>("DocTypeKeyId");
                    if (!row.IsNull("DocDescription"))
                        accountancyByItem.DocumentDescription = row.Field<String>("DocDescription");

                    // Fills the amount fields shared by every accountancy row from the same
                    // DataRow.
                    GetValuesFromDataRow(row, accountancyByItem);

                    result.Add(accountancyByItem);
                }
            }
            catch(Exception e)
            {
                // A failing row ends the loop; the error is logged and passed on to the caller
                // rather than returning a partial list.
                Console.WriteLine(e);
                throw;
            }

            // Reached only after every row has converted. The summary re-queries the database with
            // the selected filters rather than totalling the rows above, and Fill treats a serie
            // of 0 as no serie filter.
            _accountancySummary = new AccountancySummary();
            _accountancySummary.Fill(_initialDate.Value, _finalDate.Value, _documentType.Value, _series.Value, _terminal.Value);

            return result;
        }

        public override GenericReport GetGenericReport()
        {
            var report = new GenericReport<AccountancySummary, AccountancyByDocumentSerieData>();
            // These fallbacks keep Details and Header non-null even before any refresh.
            if (_values == null)
            {
                report.Details = new List<AccountancyByDocumentSerieData>();
            }
            else
            {
                report.Details = _values;
            }

            if (_accountancySummary == null)
            {
                report.Header = new AccountancySummary();
            }
            else
            {
                report.Header = _accountancySummary;
            }

            return report;
        }

        public override void SetValues(IList values)
        {
            // The cast needs an actual List of this data type; any other IList throws
            // InvalidCastException.
            _values = (List<AccountancyByDocumentSerieData>)values;
        }

        public override string ReportGuid
        {
            get
            {
                return "2B79BB78-3533-417F-8802-E53B1E11D9B6";
            }
        }
    }
}
