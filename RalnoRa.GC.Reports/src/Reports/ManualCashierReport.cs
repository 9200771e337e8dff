/*
 * Defines a cashier movements report filtered by a date range and an optional movement type. The
 * constructor builds the columns from ManualCashierData and sets up the parameter groups. GetQuery
 * uses the selected movement type to pick one of three SQL builders or their union, and Refresh
 * runs that SQL through ReportDataProvider with the parameter groups, maps the rows into
 * ManualCashierData objects and raises ReportRefreshed. The SQL refers to the parameters by their
 * ParamHolder names. All three SELECTs return the same twelve columns in the same order, which
 * both the UNION ALL and the column names read in GetValuesFromDataTable depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ReportDataType(typeof(ManualCashierData))]
    [ClassTranslation((int)Culture.EnumClassTranslation.Report_38823_Manual_Payments_by_Cashier)]
    public class ManualCashierReport : ReportBase
    {
        /// <summary>
        /// Built once in the constructor from the attributes of ManualCashierData and returned by
        /// Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _movType;

        /// <summary>
        /// Starts empty, so Values returns an empty list before the first Refresh; Refresh and
        /// SetValues replace it as a whole.
        /// </summary>
        private List<ManualCashierData> _values = new List<ManualCashierData>();

        /// <summary>
        /// Constructor
        /// </summary>
        public ManualCashierReport()
        {
            FillColumnsAndParameters();
        }

        /// <summary>
        /// Fill the columns and parameters
        /// </summary>
        private void FillColumnsAndParameters()
        {
            // The two date parameters that follow both default to today and fill @p_initialDate
            // and @p_finalDate, which every query uses as inclusive bounds.
            this._columns = typeof(ManualCashierData).GetColumns();

            //Parameters Definition
            this._initialDate = new ReportParameter<Date>
            {
                Name = "InicialDate",
                Caption = Language.Translate(32970),
                Value = Date.Today,
                ParamHolder = "@p_initialDate",
                Dynamic = false
            };
            this._finalDate = new ReportParameter<Date>
            {
                Name = "FinalDate",
                Caption = Language.Translate(32971),
                Value = Date.Today,
                ParamHolder = "@p_finalDate",
                Dynamic = false
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            });

            // Value 0 is the "all" entry and the default; GetCashierQueryByMovType sends it, like
            // any value it does not list, to the union of all three queries.
            this._movType = new ReportParameterList<int>
            {
                Name = "MovType",
                Description = "",
                Caption = Language.Translate(38840),
                ParamHolder = "@p_movType",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(0, Language.Translate((int)Culture.EnumTranslation.Translation_38833_Todas)),
                    new KeyValuePair<int, string>((int)CashierMovementType.OpenTerminal, ((CashierMovementType)((int)CashierMovementType.OpenTerminal)).GetEnumDisplayName()),
                    new KeyValuePair<int, string>((int)CashierMovementType.CloseTerminal, ((CashierMovementType)((int)CashierMovementType.CloseTerminal)).GetEnumDisplayName()), 
                    new KeyValuePair<int, string>((int)CashierMovementType.Entries, ((CashierMovementType)((int)CashierMovementType.Entries)).GetEnumDisplayName()), 
                    new KeyValuePair<int, string>((int)CashierMovementType.Withdrawal, ((CashierMovementType)((int)CashierMovementType.Withdrawal)).GetEnumDisplayName()),
                    new KeyValuePair<int, string>((int)CashierMovementType.Sales, ((CashierMovementType)((int)CashierMovementType.Sales)).GetEnumDisplayName()),
                    new KeyValuePair<int, string>((int)CashierMovementType.Declared, ((CashierMovementType)((int)CashierMovementType.Declared)).GetEnumDisplayName())
                }
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(38754))
            {
                Parameters = new List<ReportParameter> { _movType }
            });
        }

        #region Report members

        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(38823); }
        }

        /// <summary>
        /// Returns the stored list itself, so callers see the object that Refresh or SetValues last
        /// stored.
        /// </summary>
        public override IList Values
        {
            get { return this._values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ManualCashierData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return this._columns; }
        }

        /// <summary>
        /// Gets the column model generator to use
        /// </summary>
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public override void Refresh()
        {
            // The SQL text is rebuilt on every refresh, so a changed movement type takes effect
            // here; the dates and the type reach the query through ParameterGroups rather than
            // being spliced into the text.
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // When the provider returns null, the previous values are kept and the refreshed event
            // is still raised.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<ManualCashierData>.
                _values = (List<ManualCashierData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the query that will be used according to the movypes filter
        /// </summary>
        /// <param name="movType"></param>
        /// <returns></returns>
        private string GetCashierQueryByMovType(int movType)
        {
            String query;

            // The four types stored as ordinary ledger movements share GetMovementQuery with the
            // @p_movType filter switched on, while Sales and Declared have their own queries. For
            // example, selecting Withdrawal returns only withdrawal rows, and 0 returns all three
            // kinds.
            switch (movType)
            {
                case (int)CashierMovementType.OpenTerminal: //OpenTerminal
                case (int)CashierMovementType.CloseTerminal: //CloseTerminal
                case (int)CashierMovementType.Entries: //Entries
                case (int)CashierMovementType.Withdrawal: //Withdrawal
                    query = GetMovementQuery(true);
                    break;

                case (int)CashierMovementType.Sales: //Sales
                    query = GetSalesQuery();
                    break;

                case (int)CashierMovementType.Declared: //Declared
                    query = GetDeclaredQuery();
                    break;

                default:
                    query = GetAllMovementsQuery();
                    break;
            }

            return query;
        }

        /// <summary>
        /// Gets the query that returns all the movements, of all kind of movement types
        /// </summary>
        /// <returns></returns>
        private string GetAllMovementsQuery()
        {
            // Passes false so that the movement part keeps every type other than sales and
            // declarations; the trailing ORDER BY sorts the whole union by session and then by
            // movement type.
            return @"
                " + GetMovementQuery(false) + @"
                UNION ALL
                    " + GetSalesQuery() + @"
                UNION ALL
                    " + GetDeclaredQuery() + @"
                ORDER BY SessionId, MoveType
            ";
        }

        /// <summary>
        /// Escapes a text so it can be placed inside a quoted SQL literal
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles backslashes and single quotes so that a translated label can sit inside a
            // quoted SQL literal; for example, it's becomes it''s. A null input returns null.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Gets the query that returns all the movements of movement type 'Sales'
        /// </summary>
        /// <returns></returns>
        private string GetSalesQuery()
        {
            // Template with one placeholder, filled four times below with different columns. It
            // takes one ledger row (LIMIT 1) of the same cashier account, created within the
            // session and with a non-zero payment type, and returns the given column. This gives
            // each aggregated sales row a terminal, a date, a time and a creating user. The
            // COALESCE lets an open session, one with no EndDate, run up to the row's own date,
            // which leaves no upper bound.
            string innerQuery = @"
                SELECT
                    {0}
                FROM businessaccountledger b
                WHERE (
                    b.CreationDate BETWEEN (
                        SELECT c.StartDate 
                        FROM cashieraccountsession c 
                        WHERE c.Id = sales.SessionId
                    ) AND COALESCE((
                        SELECT c.EndDate 
                        FROM cashieraccountsession c 
                        WHERE c.Id = sales.SessionId
                    ), b.CreationDate)
                ) AND b.MovementType = 5 AND b.PaymentTypeId != 0
                    AND b.BusinessAccountId = sales.CashierAccountId
                LIMIT 1
            ";

            // Sales rows are aggregated, so Movement is the constant 0 and each row covers one
            // session, Obs label and currency. Obs is the matching declaration's description.
            // Failing that, it is the payment type's description when the session has a
            // specific-payment-type declaration in the same payment group; otherwise it is a
            // translated label for payment groups 0, 1 and 2, and other groups give NULL. Value
            // sums the decimal-cast amounts, negating rows whose BalanceType is 1. The labels are
            // escaped because they are spliced into quoted literals.
            return string.Format(@"
                SELECT 
                    0 AS Movement,
                    sales.SessionId AS SessionId,
                    ({0}) AS Terminal,
                    ({1}) AS MovementDate,
                    ({2}) AS MovementHour,   
                    users.Id AS UserId,
                    users.Name AS UserName,
                    5 AS MoveType,
                    sales.Value,
                    sales.Obs,
                    sales.CashierAccountId,
                    sales.CurrencyId
                FROM (
	                SELECT
	                    CASE 
	                        WHEN cd.Description IS NOT NULL THEN cd.Description
	                        WHEN EXISTS (
	                            SELECT 1 FROM cashieraccountsessiondeclarations csd
	                            WHERE csd.CashierAccountSessionGuid = cas.Guid 
	                                AND csd.PaymentTypeId != 0 
	                                AND csd.PaymentGroupId = x.PaymentGroup
	                        ) THEN x.Description 
	                        ELSE (
                                CASE 
		                            WHEN x.PaymentGroup = 0 THEN '{3}'
		                            WHEN x.PaymentGroup = 1 THEN '{4}'
		                            WHEN x.PaymentGroup = 2 THEN '{5}'
		                        END
	                        )	
	                    END AS Obs,
	                    SUM(
	                       CASE 
	                           WHEN bal.BalanceType = 1 
	                           THEN {6} * -1 
	                           ELSE {7}
	                       END 
	                    ) AS Value,
	                    cas.Id AS SessionId,
                        bal.BusinessAccountId AS CashierAccountId,
                        bal.CurrencyId
	                FROM BusinessAccountLedger AS bal 
	                INNER JOIN cashieraccountsession AS cas ON bal.BusinessAccountId = cas.CashierAccountId 
	                    AND ((cas.EndDate IS NOT NULL AND bal.CreationDate BETWEEN cas.StartDate AND cas.EndDate)
	                        OR (cas.EndDate IS NULL AND bal.CreationDate >= cas.StartDate))
	                LEFT JOIN xconfigpaymenttypes x ON x.Id = bal.PaymentTypeId
	                LEFT JOIN cashieraccountsessiondeclarations cd ON cd.CashierAccountSessionGuid = cas.Guid
	                    AND ((cd.PaymentTypeId != 0 AND cd.PaymentTypeId = bal.PaymentTypeId)
	                        OR (cd.PaymentTypeId = 0 AND cd.PaymentGroupId = x.PaymentGroup AND cd.CurrencyId = bal.CurrencyId)
	                    ) 
	                LEFT JOIN businessaccounts AS ba ON ba.Id = bal.BusinessAccountId 	
	                WHERE 
	                    bal.MovementType = {8}
                        AND ba.Type = {9}
                        AND bal.ApplicationSessionDate >= @p_initialDate
                        AND bal.ApplicationSessionDate <= @p_finalDate
	                GROUP BY
	                    cas.Id,
                        Obs,
                        bal.CurrencyId
                ) sales
                LEFT JOIN users ON users.Id = (
                    ({10})
                )
            ",
                string.Format(innerQuery, "b.Terminal"),
                string.Format(innerQuery, "DATE(b.ApplicationSessionDate)"),
                string.Format(innerQuery, "TIME(b.CreationDate)"),
                EscapeSqlLiteral(Language.Translate((int)Culture.EnumTranslation.Translation_10163_Comments)),
                EscapeSqlLiteral(Language.Translate((int)Culture.EnumTranslation.Translation_20041_Credit)),
                EscapeSqlLiteral(Language.Translate((int)Culture.EnumTranslation.Translation_30137_Direct_Debit)),
                RalnoRa.Data.DbUtil.CastToDecimal("bal.Amount", 12, 6, decimal.Zero),
                RalnoRa.Data.DbUtil.CastToDecimal("bal.Amount", 12, 6, decimal.Zero),
                (int)CashierMovementType.Sales,
                (int)RalnoRa.Entities.AccountTypes.cashier,
                string.Format(innerQuery, "b.CreationUserId"));
        }

        /// <summary>
        /// Lists every declaration of each session that holds a declaration ledger movement with
        /// payment type 0 in the date range. Value, Obs and CurrencyId come from the declaration,
        /// while the terminal, dates and user come from the ledger movement. A session with several
        /// declarations yields one row per declaration for each such movement.
        /// </summary>
        private string GetDeclaredQuery()
        {
            return @"
                SELECT
                    bal.Id AS Movement,
                    c.Id AS SessionId,
                    bal.Terminal AS Terminal,
                    DATE(bal.ApplicationSessionDate) AS MovementDate,
                    TIME(bal.CreationDate) AS MovementHour,
                    users.Id AS UserId,
                    users.Name AS UserName,
                    " + (int)CashierMovementType.Declared + @" AS MoveType,
                    cd.Amount AS Value,
                    cd.Description AS Obs,
                    c.CashierAccountId AS CashierAccountId,
                    cd.CurrencyId AS CurrencyId
                FROM businessaccountledger bal 
                INNER JOIN cashieraccountsession c ON bal.BusinessAccountId = c.CashierAccountId
                    AND ((c.EndDate IS NOT NULL AND bal.CreationDate BETWEEN c.StartDate AND c.EndDate)
                        OR (c.EndDate IS NULL AND bal.CreationDate >= c.StartDate))
                INNER JOIN cashieraccountsessiondeclarations cd ON c.Guid = cd.CashierAccountSessionGuid
                LEFT JOIN users ON bal.CreationUserId = users.Id
                WHERE
                    bal.ApplicationSessionDate >= @p_initialDate
                    AND bal.ApplicationSessionDate <= @p_finalDate
                    AND (bal.MovementType = " + (int)CashierMovementType.Declared + @" AND bal.PaymentTypeId = 0)
            ";
        }

        private string GetMovementQuery(bool validateByMovType)
        {
            return @"
                SELECT
                    bal.Id AS Movement,
                    cas.Id AS SessionId, 
                    bal.Terminal AS Terminal,
                    DATE(bal.ApplicationSessionDate) AS MovementDate,
                    TIME(bal.CreationDate) AS MovementHour,
                    users.Id AS UserId,
                    users.Name AS UserName,
                    bal.MovementType AS MoveType,
                    bal.Amount AS Value,
                    bal.Comments AS Obs,
                    bal.BusinessAccountId AS CashierAccountId,
                    bal.CurrencyId AS CurrencyId
                FROM businessaccountledger AS bal
                INNER JOIN cashieraccountsession AS cas ON cas.CashierAccountId = bal.BusinessAccountId 
                AND ((cas.EndDate IS NOT NULL AND bal.CreationDate BETWEEN cas.StartDate AND cas.EndDate)
                    OR (cas.EndDate IS NULL AND bal.CreationDate >= cas.StartDate))
                LEFT JOIN users ON bal.CreationUserId = users.id 
                LEFT JOIN businessaccounts AS ba ON ba.Id = bal.BusinessAccountId 
                WHERE
                    ba.Type = 1 
                    AND bal.ApplicationSessionDate >= @p_initialDate
                    AND bal.ApplicationSessionDate <= @p_finalDate
                    AND bal.MovementType != " + (int)CashierMovementType.Sales + " AND bal.MovementType != " + (int)CashierMovementType.Declared + @"
                    " + (validateByMovType ? "AND bal.MovementType = @p_movType" : "") + @"
            ";
        }

        /// <summary>
        /// Gets the report query
        /// </summary>
        /// <returns></returns>
        public override ReportQuery GetQuery()
        {
            // Only the movement type's current value shapes the SQL text; the date bounds stay as
            // parameter placeholders.
            var query = this.GetCashierQueryByMovType(_movType.Value);

            return new ReportQuery
            {
                Sql = query,
                DataTableName = "ManualCashierReport"
            };
        }

        /// <summary>
        /// Gets the samples
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var valuesList = new List<ManualCashierData>();
            try
            {
                // Each column is converted only when it is not DBNull, so a NULL, such as a
                // missing user, leaves the property at its default. Most numbers are converted
                // from their string form with Convert.ToInt32.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow reader = dataTable.Rows[i];
                    var manualCashierData = new ManualCashierData();
                    if (!reader.IsNull("Movement"))
                    {
                        manualCashierData.Movement = Convert.ToInt32(reader["Movement"].ToString());
                    }

                    // CashierAccountId and CurrencyId use GetValueOrFallback instead of the null
                    // checks used for the other columns.
                    manualCashierData.CashierAccountId = reader.GetValueOrFallback<int>("CashierAccountId");

                    if (!reader.IsNull("SessionId"))
                    {
                        manualCashierData.SessionId = Convert.ToInt32(reader["SessionId"].ToString());
                    }
                    if (!reader.IsNull("Terminal"))
                    {
                        manualCashierData.Terminal = Convert.ToInt32(reader["Terminal"].ToString());
                    }
                    if (!reader.IsNull("MovementDate"))
                    {
                        manualCashierData.MovementDate = Convert.ToDateTime(reader["MovementDate"]);
                    }
                    if (!reader.IsNull("MovementHour"))
                    {
                        // The time is kept as text, exactly as the database value's ToString gives
                        // it.
                        manualCashierData.MovementHour = reader["MovementHour"].ToString();
                    }
                    if (!reader.IsNull("UserId"))
                    {
                        manualCashierData.UserId = Convert.ToInt32(reader["UserId"].ToString());
                    }
                    if (!reader.IsNull("UserName"))
                    {
                        manualCashierData.UserName = reader["UserName"].ToString();
                    }
                    if (!reader.IsNull("MoveType"))
                    {
                        manualCashierData.MoveType = Convert.ToInt32(reader["MoveType"].ToString());
                    }

                    manualCashierData.CurrencyId = reader.GetValueOrFallback<int>("CurrencyId");

                    if (!reader.IsNull("Value"))
                    {
                        manualCashierData.Value = StringUtils.StringToDecimal(reader["Value"].ToString());
                    }
                    if (!reader.IsNull("Obs"))
                    {
                        manualCashierData.Observations = reader["Obs"].ToString();
                    }
                    valuesList.Add(manualCashierData);
                }
            }
            catch (Exception ex)
            {
                // A failing row stops the loop: the error is written to the console and the rows
                // converted before it are still returned, so the report can show a partial list.
                Console.WriteLine(ex);
            }
            return valuesList;
        }

        public override void SetValues(IList values)
        {
            // The cast requires a List<ManualCashierData>; any other IList type throws
            // InvalidCastException.
            this._values = (List<ManualCashierData>)values;
        }


        public override string ReportGuid => "602B74D1-F1CE-40A6-A8A8-8C6CBCC00B68";

        #endregion
    }
}
