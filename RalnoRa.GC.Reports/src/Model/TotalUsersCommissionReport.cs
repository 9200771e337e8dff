/*
 * Builds a per-user commission report: the constructor sets up date, view-mode and grouping
 * parameters, GetQuery turns their current values into SQL, and Refresh runs that SQL through
 * ReportDataProvider and maps each row into a TotalUsersCommissionData with
 * GetValuesFromDataTable. The grouping choice names the user column that the SQL groups by and
 * that the mapper reads back, so the two steps depend on the same value. View mode 0 takes each
 * line's commission rate from the item, item group, entity or user settings, while view mode 1
 * uses the rate stored on the document line. Lines whose document type has CashierFlow 2 count
 * negatively in every sum. Results are held in _values, which Refresh and SetValues replace as a
 * whole.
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
    [ReportDataType(typeof(TotalUsersCommissionData))]
    [ClassTranslation(31847)]
    public class TotalUsersCommissionReport : ReportBase
    {
        private ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _viewMode;
        private ReportParameterList<string> _groupBy;
        /// <summary>
        /// Starts as an empty list, so Values returns a list rather than null before the first
        /// Refresh.
        /// </summary>
        private List<TotalUsersCommissionData> _values = new List<TotalUsersCommissionData>();
        public TotalUsersCommissionReport()
        {
            _columns = typeof(TotalUsersCommissionData).GetColumns();

            // The default range covers the whole current calendar year, from January 1 here to
            // December 31 in _finalDate. Each ParamHolder matches a placeholder that GetQuery
            // writes into WhereClause.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),//"Date to start the search",
                Caption = Language.Translate(32970),//"Initial Date",
                Value = new DateTime(DateTime.Now.Year,1,1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),//"Date to End the search"
                Value = new DateTime(DateTime.Now.Year,12,31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            });

            // ViewMode has no ParamHolder, because it is never sent to the database; GetQuery
            // reads it in C# to choose between the two SQL texts.
            _viewMode = new ReportParameterList<int>
            {
                Name = "ViewMode",
                Caption = Language.Translate(33064), //"View Mode",
                Value = 0,
                Dynamic = false,
                ValueWidth = 200
            };

            // The "@grouping" holder is not bound as a value. GetQuery writes it into the SQL text
            // and then replaces it with a column name, because a bound SQL parameter cannot name a
            // column.
            _groupBy = new ReportParameterList<string>
            {
                Name = "Grouping",
                ParamHolder = "@grouping",
                Caption = Language.Translate(43316), //"Agrupar por",
                Value = "CreationUserId",
                Dynamic = false,
                ValueWidth = 200
            };

            _viewMode.ValueList = new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, Language.Translate(33065)), //Agregadas/ agrupadas
                new KeyValuePair<int, string>(1, Language.Translate(33066)), //Lineas de Facturacion
            };

            // The keys are DocumentsBodys column names. GetQuery accepts only these keys as the
            // grouping column, and GetValuesFromDataTable reads the result column of the same
            // name.
            _groupBy.ValueList = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("CloseUserId", Language.Translate(43317)), //"Usuario que Fecho Documento"
                new KeyValuePair<string, string>("CreationUserId", Language.Translate(43319)), //"Usuario Criador de Documento"
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33092))
            {
                Parameters = new List<ReportParameter> { _viewMode, _groupBy }
            });
        }

        public override string Name => Language.Translate(38921); //"Comissões de Utilizadores (por Quantidade)"

        public override IList Values => _values;
        public override Type ValuesType => typeof(TotalUsersCommissionData);

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Runs the current query, replaces _values with the mapped rows and signals listeners.
        /// </summary>
        public override void Refresh()
        {

            try
            {
                DataTable dataTable;

                if (HasParameters()) dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                else dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

                // When the provider returns a null table, the previous _values stay in place. The
                // cast succeeds because GetValuesFromDataTable builds a
                // List<TotalUsersCommissionData>.
                if (dataTable != null) _values = (List<TotalUsersCommissionData>)GetValuesFromDataTable(dataTable);

                // The event fires only after a successful load; any exception earlier in the try
                // block skips it.
                if (ReportRefreshed != null) ReportRefreshed(this, EventArgs.Empty);

            }catch(Exception ex)
            {
                // Errors are logged and not rethrown, so callers get no error, and _values keeps
                // its last contents.
                Log.Write(ex);
            }

        }

        public override ReportQuery GetQuery()
        {
            var query = new ReportQuery();

            // Mode 0 derives commission from the configured rates; any other value falls to the
            // per-line rate in the else branch.
            if (_viewMode.Value == 0)
            {
                // Each commission CASE uses the first positive rate in this order: item, item
                // group, entity, then user. For example, a line with Total 100 and a header
                // DiscountValue of 10 counts as 100 - 10/100*100 = 90. With an item Commission of
                // 5, CommissionAmount is ROUND(90*0.05, 6) = 4.5, or -4.5 when CashierFlow is 2.
                // CommissionNetAmount applies the same rate to TotalNetAmount instead.
                query.Sql = $@"
                    SELECT 
                        db.{_groupBy.ParamHolder},
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN db.Quantity
                            WHEN Doctype.CashierFlow = 2 THEN - db.Quantity
                        END) AS Quantity,
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN db.Total - (dh.DiscountValue / 100 * db.Total)
                            WHEN Doctype.CashierFlow = 2 THEN - db.Total + (dh.DiscountValue / 100 * db.Total)
                        END) AS Total,
                        SUM(CASE
                            WHEN
                                IFNULL(it.Commission, 0) > 0
                            THEN
                                ROUND(db.TotalNetAmount * (it.Commission / 100),
                                        6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            WHEN
                                IFNULL(ig.Commission, 0) > 0
                            THEN
                                ROUND(db.TotalNetAmount * (ig.Commission / 100),
                                        6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            WHEN
                                IFNULL(ent.EntityCommission, 0) > 0
                            THEN
                                ROUND(db.TotalNetAmount * (ent.EntityCommission / 100),
                                        6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            WHEN
                                IFNULL(users.Commission, 0) > 0
                            THEN
                                ROUND(db.TotalNetAmount * (users.Commission / 100),
                                        6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            ELSE 0
                        END) AS CommissionNetAmount,
                        SUM(CASE
                            WHEN
                                IFNULL(it.Commission, 0) > 0
                            THEN
                                ROUND((db.Total - (dh.DiscountValue / 100 * db.Total)) * (it.Commission / 100), 6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            WHEN
                                IFNULL(ig.Commission, 0) > 0
                            THEN
                                ROUND((db.Total - (dh.DiscountValue / 100 * db.Total)) * (ig.Commission / 100), 6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            WHEN
                                IFNULL(ent.EntityCommission, 0) > 0
                            THEN
                                ROUND((db.Total - (dh.DiscountValue / 100 * db.Total)) * (ent.EntityCommission / 100),
                                        6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            WHEN
                                IFNULL(users.Commission, 0) > 0
                            THEN
                                ROUND((db.Total - (dh.DiscountValue / 100 * db.Total)) * (users.Commission / 100), 6) * (CASE
                                    WHEN Doctype.CashierFlow = 1 THEN 1
                                    WHEN Doctype.CashierFlow = 2 THEN - 1
                                END)
                            ELSE 0
                        END) AS CommissionAmount
                    FROM
                        DocumentsBodys AS db
                            INNER JOIN
                        DocumentsHeaders AS dh ON db.DocumentGuid = dh.Guid
                            INNER JOIN
                        Items AS it ON db.ItemKeyId = it.KeyId
                            INNER JOIN
                        ItemsGroups AS ig ON db.ItemGroupId = ig.Id
                            INNER JOIN
                        Entities as ent ON db.EntityKeyId=ent.KeyId
                            INNER JOIN
                        XConfigDocumentsTypes AS DocType ON db.DocumentTypeId = DocType.Id
                            INNER JOIN
                        Users ON Db.{_groupBy.ParamHolder} = Users.Id
                    {ReportQuery.WHERE_CLAUSE}
                    GROUP BY db.{_groupBy.ParamHolder}
                    ORDER BY db.{_groupBy.ParamHolder};";
            }
            else
            {
                // Uses the Commission stored on each document line instead of the rate chain, with
                // the same discount and CashierFlow sign rules. Items and ItemsGroups are still
                // inner-joined, so lines without a matching item or group are left out.
                query.Sql = $@"
                    SELECT 
                        db.{_groupBy.ParamHolder},
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN db.Quantity
                            WHEN Doctype.CashierFlow = 2 THEN - db.Quantity
                        END) AS Quantity,
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN db.Total - (dh.DiscountValue / 100 * db.Total)
                            WHEN Doctype.CashierFlow = 2 THEN - db.Total + (dh.DiscountValue / 100 * db.Total)
                        END) AS Total,
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN ROUND(db.TotalNetAmount * (db.Commission / 100), 6)
                            WHEN Doctype.CashierFlow = 2 THEN -ROUND(db.TotalNetAmount * (db.Commission / 100), 6)
                        END) AS CommissionNetAmount,
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN ROUND((db.Total - (dh.DiscountValue / 100 * db.Total)) * (db.Commission / 100), 6)
                            WHEN Doctype.CashierFlow = 2 THEN -ROUND((db.Total - (dh.DiscountValue / 100 * db.Total)) * (db.Commission / 100), 6)
                        END) AS CommissionAmount
                    FROM
                        DocumentsBodys AS db
                            INNER JOIN
                        DocumentsHeaders AS dh ON db.DocumentGuid = dh.Guid
                            INNER JOIN
	                    Items as it ON db.ItemKeyId=it.KeyId
		                    INNER JOIN 
	                    ItemsGroups as ig ON db.ItemGroupId = ig.Id
                            INNER JOIN
                        XConfigDocumentsTypes AS DocType ON db.DocumentTypeId = DocType.Id
                            INNER JOIN
                        Users ON Db.{_groupBy.ParamHolder} = Users.Id
                    {ReportQuery.WHERE_CLAUSE}
                    GROUP BY db.{_groupBy.ParamHolder}
                    ORDER BY db.{_groupBy.ParamHolder};";
            }           

            // Any value other than the listed keys falls back to CreationUserId, so only a known
            // column name is written into the SQL text.
            var grouping = _groupBy.ValueList.Any(x => x.Key == _groupBy.Value) ? _groupBy.Value : "CreationUserId";
            // Replaces every "@grouping", including the one in the Users join, so the SELECT, the
            // join, GROUP BY and ORDER BY all use the same column.
            query.Sql = query.Sql.Replace("@grouping",grouping);

            // ReportQuery.WHERE_CLAUSE stays in Sql as a marker, while the conditions go into
            // WhereClause. The text ends in "AND ", so a final condition has to be appended below.
            // Comparing DATE() values drops the time, so a line closed late on the final day still
            // falls within the range.
            query.WhereClause = $@"
                            WHERE
	                            DocType.DocumentType = 0 AND
                                DocType.CashierFlow<>0 AND
                                db.ItemType IN (0,1,2,5,6,10,18) AND
                                (db.ParentGuid is null OR db.parentguid='00000000-0000-0000-0000-000000000000') AND
                                DATE(db.CloseDate)>=DATE({_initialDate.ParamHolder}) AND DATE(db.CloseDate)<=DATE({_finalDate.ParamHolder}) AND ";

            // Mode 0 keeps lines where at least one of the four rates is positive, the same cases
            // that give a non-zero result in its commission CASE chain. The other mode keeps only
            // lines with a positive stored commission.
            if (_viewMode.Value == 0) query.WhereClause += "(it.Commission > 0 OR ig.Commission>0 OR users.Commission>0 OR Ent.EntityCommission > 0)";
            else query.WhereClause += "db.Commission >0";

            query.DataTableName = "TotalUserCommssions";

            return query;
          
        }

        /// <summary>
        /// Turns each row into one TotalUsersCommissionData, in the row order of the table.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var values = new List<TotalUsersCommissionData>();
            try
            {
                UserBE user = null;
                for (var index = 0; index < dataTable.Rows.Count; index++)
                {
                    var row = dataTable.Rows[index];
                    var data = new TotalUsersCommissionData();

                    // Reads the column named by _groupBy.Value, which is the column GetQuery
                    // selects when the value is one of the listed keys.
                    var columnName= _groupBy.Value;

                    if (!row.IsNull(columnName))
                    {
                        data.CloseorCreationUserId = row.Field<int>(columnName);
                        // SingleOrDefault throws if two employees share an Id; the catch below
                        // then writes it to the console and passes it on.
                        user = GlobalVars.GlobalListEmployee.SingleOrDefault(x => x.Id == data.CloseorCreationUserId);
                        // The name is "Not Found" when no employee has that Id. A null grouping
                        // column leaves both the Id and the name at their defaults.
                        if (user != null)
                        data.CreationUserName= user.Name;
                        else
                        data.CreationUserName = "Not Found";
                    }
                    
                    // A SUM over only NULL values returns NULL, for example when no line has
                    // CashierFlow 1 or 2, and the field then keeps its default of 0.
                    if (!row.IsNull("Quantity"))
                        data.Quantity = row.Field<decimal>("Quantity");

                    if (!row.IsNull("Total"))
                        data.TotalAmount = row.Field<decimal>("Total");

                    if (!row.IsNull("CommissionNetAmount"))
                        data.CommissionNetAmount = row.Field<decimal>("CommissionNetAmount");

                    if (!row.IsNull("CommissionAmount"))
                        data.CommissionAmount = row.Field<decimal>("CommissionAmount");

                    values.Add(data);
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
                // A bare throw keeps the original stack trace, and Refresh then logs the
                // exception.
                throw;
            }
        return values;

        }

        public override void SetValues(IList values)
        {
            // The cast throws InvalidCastException for any IList that is not a
            // List<TotalUsersCommissionData>.
            _values = (List<TotalUsersCommissionData>) values;
        }

        /// <summary>
        /// A fixed identifier for this report; it does not change with the language or the
        /// parameters.
        /// </summary>
        public override string ReportGuid => "F6564A75-F04B-4F08-A7C4-905CE71F79C7";
    }
}
