/*
 * Defines the row type and the report for accountancy totals grouped by item group. Refresh runs
 * the SQL from GetQuery through ReportDataProvider, with the parameter groups when present.
 * GetValuesFromDataTable maps each row to an AccountancyByItemGroupData, then refills the tax
 * summary for the same dates, document types and terminal across every serie. GetGenericReport
 * joins the stored rows and that summary as detail and header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Reports.Accountancy;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;
namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation("ReportAccountancyByItemGroupTitle")]
    public class AccountancyByItemGroupData : GlobalAccountancyDataBase
    {
        /// <summary>
        /// Filled from documentsbodys.ItemGroupId; rounding rows always carry 0.
        /// </summary>
        [DisplayNameLocalized("ReportColumnItemGroup")]
        public Int32 ItemGroupId { get; set; }

        /// <summary>
        /// Holds the item group's description, or the translated empty-group name when a line has
        /// no matching group or the row holds rounding amounts.
        /// </summary>
        [DisplayNameLocalized("Designation")]
        public String ItemGroupDescription { get; set; }
    }

    [ClassTranslation("ReportAccountancyByItemGroupTitle")]
    [ReportDataType(typeof(AccountancyByItemGroupData))]
    public class AccountancyByItemGroupReport : GlobalAccountancyBase
    {
        public AccountancyByItemGroupReport()
        {
            SetupParams(false);

            _columns = typeof(AccountancyByItemGroupData).GetColumns();
        }

        public override string Name
        {
            get
            {
                return Language.Translate("ReportAccountancyByItemGroupTitle");
            }
        }

        private List<AccountancyByItemGroupData> _values = new List<AccountancyByItemGroupData>();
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
                return typeof(AccountancyByItemGroupData);
            }
        }

        public override void Refresh()
        {
            DataTable myDataTable = null;

            if (HasParameters())
                myDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            else
                myDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

            // A null table keeps the previous rows in _values; the event fires either way.
            if (myDataTable != null)
            {
                _values = (List<AccountancyByItemGroupData>)GetValuesFromDataTable(myDataTable);
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            string docTypeWhere = GetDocumentTypeWhereClause();
            ReportQuery queryObject = new ReportQuery();
            // Doubling single quotes stops a translation containing an apostrophe from ending the
            // SQL string literal it is pasted into. If Translate returns null, the concatenation
            // yields an empty literal.
            string emptyGroupName = Language.Translate("ReportAccountancyByItemGroupEmptyGroupName")?.Replace("'", "''");

            // The left join keeps lines whose group id matches no item group, and IFNULL labels
            // them with the empty-group name. The rounding half has no GROUP BY, so all its
            // rounding amounts collapse into a single row as group 0 under that same name. HAVING
            // drops that row when its TotalNetAmount is null.
            queryObject.Sql = @"select
                            documentsbodys.ItemGroupId as ItemGroupId,
							IFNULL(itemsgroups.Description,'" + emptyGroupName + @"') AS ItemGroupDescription,
                            xconfigdocumentstypes.KeyId as DocTypeKeyId,
							" + MainQuerySelect + @"
						    " + MainQueryJoins + @"
								left join
							itemsgroups on itemsgroups.Id = documentsbodys.ItemGroupId
                        " + ReportQuery.WHERE_CLAUSE + @"
						group by ItemGroupId, TaxId

                        UNION ALL
                        
                        SELECT
                        0 as ItemGroupId,
                        '" + emptyGroupName + @"' as ItemGroupDescription,
                        xconfigdocumentstypes.KeyId as DocTypeKeyId,
                        " + RoundValueQuerySelect + @"
                        " + RoundValueQueryJoins + @"
                        " + GetRoundValueQueryWhere(_initialDate, _finalDate) + @"
                        " + docTypeWhere + @" " + GetFilterTerminal("documentsheaders") + @"
                        HAVING TotalNetAmount is not null

						order by ItemGroupId, TaxId;";

            // No serie filter is added here, unlike the serie report, so both halves cover every
            // serie.
            queryObject.WhereClause = GetMainQueryWhere(_initialDate, _finalDate) + @"
                                " + docTypeWhere + @" " + GetFilterTerminal("documentsbodys");

            queryObject.DataTableName = "AllDocumentsDetailsReportView";

            return queryObject;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<AccountancyByItemGroupData> result = new List<AccountancyByItemGroupData>();

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    AccountancyByItemGroupData accountancyByItem = new AccountancyByItemGroupData();
                    // A null id leaves ItemGroupId at 0, the same id the rounding row uses.
                    if (!row.IsNull("ItemGroupId"))
                        accountancyByItem.ItemGroupId = row.GetValueOrFallback<Int32>("ItemGroupId");
                    if (!row.IsNull("ItemGroupDescription"))
                        accountancyByItem.ItemGroupDescription = row.Field<String>("ItemGroupDescription");

                    // Fills the shared amount fields from the same row.
                    GetValuesFromDataRow(row, accountancyByItem);

                    result.Add(accountancyByItem);
                }
            }
            catch(Exception e)
            {
                // An exception is logged and passed on so that a partial list is never returned.
                Console.WriteLine(e);
                throw;
            }
            _accountancySummary = new AccountancySummary();
            // Serie 0 tells Fill to skip its serie filter, matching the query, which has none.
            _accountancySummary.Fill(_initialDate.Value, _finalDate.Value, _documentType.Value, 0, _terminal.Value);
            return result;
        }

        public override GenericReport GetGenericReport()
        {
            var report = new GenericReport<AccountancySummary, AccountancyByItemGroupData>();
            // Falling back to empty objects keeps Details and Header non-null even before any
            // refresh.
            if (_values == null)
            {
                report.Details = new List<AccountancyByItemGroupData>();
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
            // Any IList other than a List of this data type throws InvalidCastException here.
            _values = (List<AccountancyByItemGroupData>)values;
        }

        public override string ReportGuid
        {
            get
            {
                return "D25BD00E-9EC1-4454-9368-E5CA8F1A9470";
            }
        }
    }
}
