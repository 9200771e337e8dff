/*
 * Builds a cashier closing conference: for each cashier session it compares the sales recorded in
 * the business account ledger with the amounts the cashier declared, per payment description and
 * currency, and shows the difference. The constructor derives the grid columns from the attributes
 * on CashierClosingConferenceData and registers two date parameters. Refresh sends the SQL from
 * GetConferenceQuery together with those parameters to ReportDataProvider, turns the returned
 * table into data objects and raises ReportRefreshed. The SQL unions aggregated ledger rows with
 * declarations that match no ledger movement. It then adds a terminal, a close date and a cashier
 * label to each row, and IsStillOpen depends on that terminal lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using static RalnoRa.Utils.IniFile;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// Conference class used for cashier closings and related operations
    /// </summary>
    public class CashierClosingConferenceData
    {
        /// <summary>Indicates if the cashier session is open</summary>
        [DisplayNameLocalized(44462/*Indica si la sesión de caja está abierta*/)]
        public bool IsStillOpen
        {
            // True whenever Terminal is null or empty. GetValuesFromDataTable leaves Terminal
            // empty when the value read back equals 0. The query returns no terminal when it finds
            // no MovementType 6 entry in the session window, which is the case for an open
            // session, whose NULL EndDate bounds that window.
            get
            {
                return string.IsNullOrEmpty(Terminal);
            }
        }
        
        /// <summary>Gets or sets the session terminal</summary>
        [DisplayNameLocalized(4029/*Terminal*/)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public string Terminal { get; set; }

        /// <summary>Gets or sets the cashier name</summary>
        [DisplayNameLocalized(46408/*Nombre cuenta cajero*/)]
        [EntityLinkCellTemplate(typeof(BusinessAccount), nameof(BusinessAccountId))]
        public string CashierAccountDescription { get; set; }

        /// <summary>Gets or sets the ID of the session</summary>
        [DisplayNameLocalized(10310/*Identificador Sesión*/)]
        public int SessionId { get; set; }

        /// <summary>Gets or sets the date of the session</summary>
        [DisplayNameLocalized(32269/*Fecha cierre*/)]
        [DateCellTemplate(false, false)]
        public DateTime? CloseDate { get; set; }

        /// <summary>Gets or sets the payment description</summary>
        [DisplayNameLocalized(10306/*Descripción medio de pago*/)]
        public string PaymentDescription { get; set; }

        /// <summary>Gets or sets the currency ID for the payment</summary>
        [DisplayNameLocalized(14013/*Divisa*/)]
        [CurrencyNameCellTemplate]
        public int CurrencyId { get; set; }

        /// <summary>Gets or sets the sales amount</summary>
        [DisplayNameLocalized(10169/*Ventas*/)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal Sales { get; set; }

        /// <summary>Gets or sets the declared amount</summary>
        [DisplayNameLocalized(5051/*Declarado*/)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal Declared { get; set; }

        /// <summary>Gets or sets the difference amount</summary>
        [DisplayNameLocalized(5052/*Descuadre*/)]
        [AmountWithCurrencyFieldCellTemplate(nameof(CurrencyId))]
        public decimal Diff { get; set; }

        /// <summary>Gets or sets the ID of the business account</summary>
        [Browsable(false)]
        public int BusinessAccountId { get; set; }
    }
    
    [ReportDataType(typeof(CashierClosingConferenceData))]
    [ClassTranslation(47040 /* Conferencia Cierre de Cajero */)]
    public class CashierClosingConferenceReport : ReportBase
    {
        #region Fields

        private List<CashierClosingConferenceData> _closingConferenceData;
        /// <summary>
        /// Built once in the constructor from the attributes of CashierClosingConferenceData and
        /// returned unchanged by Columns.
        /// </summary>
        readonly System.Collections.ObjectModel.ObservableCollection<Column> _columns;
        readonly ReportParameter<Framework.Date> _initialDate;
        readonly ReportParameter<Framework.Date> _endDate;
        #endregion

        public CashierClosingConferenceReport()
        {
            _columns = typeof(CashierClosingConferenceData).GetColumns();

            // Both dates default to today, so a refresh without user changes covers the current
            // day only.
            _initialDate = new ReportParameter<Framework.Date>()
            {
                Name = "InicialDate",
                Caption = Language.Translate(32970),
                Value = DateTime.Today,
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            _endDate = new ReportParameter<Framework.Date>()
            {
                Name = "FinalDate",
                Caption = Language.Translate(32971),
                Value = DateTime.Today,
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            // Both dates sit in one group; Refresh hands ParameterGroups to ExecuteQuery along
            // with the query.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _endDate }
            });
        }

        public override string Name => Language.Translate(47040); //Conferencia Cierre de Cajero
        public override IList Values => _closingConferenceData;
        public override Type ValuesType => typeof(CashierClosingConferenceData);
        public override System.Collections.ObjectModel.ObservableCollection<Column> Columns => _columns;
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override string ReportGuid => "23CA2CAD-3CD2-47D8-8982-902D297B7D9C";

        /// <summary>
        /// The SQL text is rebuilt on each call, so the terminal setting and the current
        /// translations are read again at every refresh.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            return new ReportQuery()
            {
                Sql = GetConferenceQuery(),
                DataTableName = nameof(CashierClosingConferenceReport)
            };
        }

        // for this report is mandatory to implement a ToObjectiveList because the valuesType includes non-standard headers.
        public override IList GetValuesFromDataTable(DataTable data)
            => data?.Rows?.Cast<DataRow>()?.Select(row => new CashierClosingConferenceData()
            {
                Terminal = row.GetValueOrFallback<int>("Terminal") is int terminal && terminal != default
                    ? terminal.ToString() : string.Empty,
                CashierAccountDescription = row.GetValueOrFallback<string>("CashierAccountDescription"),
                SessionId = row.GetValueOrFallback<int>("SessionId"),
                CloseDate = row.GetValueOrFallback<DateTime>("CreationDate") is DateTime closeDate
                    && closeDate != default ? closeDate : default(DateTime?),
                PaymentDescription = row.GetValueOrFallback<string>("PaymentDescription"),
                CurrencyId = row.GetValueOrFallback<int>("CurrencyId"),
                Sales = row.GetValueOrFallback<decimal>("Sales"),
                Declared = row.GetValueOrFallback<decimal>("Declared"),
                Diff = row.GetValueOrFallback<decimal>("Diff"),
                BusinessAccountId = row.GetValueOrFallback<int>("BusinessAccountId")
            })?.ToList() ?? new List<CashierClosingConferenceData> { };
        
        /// <summary>
        /// Runs the query and maps the rows. In the mapping, a terminal value of 0 becomes an empty
        /// string and a CreationDate equal to default(DateTime) becomes a null CloseDate, so
        /// missing closing data shows as blank cells; a null table maps to an empty list.
        /// </summary>
        public override void Refresh()
        {
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // A null table leaves the previous rows in place (null before the first successful
            // run), but ReportRefreshed is still raised.
            if (dataTable != null)
                _closingConferenceData = (List<CashierClosingConferenceData>)GetValuesFromDataTable(dataTable);
            
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override void SetValues(IList values)
        {
            // A null value, or any list that is not a List<CashierClosingConferenceData>, leaves
            // the report without values.
            _closingConferenceData = values as List<CashierClosingConferenceData> ?? null;
        }

        /// <summary>
        /// Assembles the SQL text. Translated group names are embedded as literals with single
        /// quotes doubled so they stay valid SQL. PaymentDescription takes the matched
        /// declaration's own description first. Failing that, it takes the payment type's
        /// description when the session has a specific-type declaration in the same payment group.
        /// Otherwise it takes the translated name of payment group 0, 1 or 2, and is NULL for any
        /// other group. UNION, not UNION ALL, drops rows repeated across the two branches.
        /// </summary>
        private string GetConferenceQuery()
        {
            // When this terminal setting is true, movements of MovementType 1 are left out of
            // Sales. In the first branch, each ledger entry of a Type 1 account joins the session
            // whose window holds it; an open session (NULL EndDate) takes every entry from
            // StartDate on. Entries with MovementType 6 and PaymentTypeId 0 are dropped there, the
            // same ones read below for close date and terminal. Amounts with BalanceType 1 are
            // negated: an entry of 100 plus one of 30 with BalanceType 1 gives Sales 70, so a
            // declaration of 75 gives Diff 5, rounded to three decimals.
            bool hideCashierOpeningValue = TerminalConfiguration.TerminalMisc.HideCashierOpeningValue;

            // Returns one column from the first ledger entry of the session's cashier with MovementType 6
            // and PaymentTypeId 0 inside the session's start and end. It is used both for the close date and for the
            // terminal. With LIMIT 1 and no ORDER BY, the row picked among several is not fixed.
            var getMostSurelyTime = @"
                SELECT
                    {0}
                FROM businessaccountledger b
                WHERE (
                    b.CreationDate BETWEEN (
                        SELECT c.StartDate 
                        FROM cashieraccountsession c 
                        WHERE c.Id = cxConference.SessionId
                    ) AND (
                        SELECT c.EndDate 
                        FROM cashieraccountsession c 
                        WHERE c.Id = cxConference.SessionId
                    )
                ) AND b.MovementType = 6 AND b.PaymentTypeId = 0
                    AND b.BusinessAccountId = cxConference.BusinessAccountId
                LIMIT 1
            ";

            // Joined in this order, the pieces give the cashier label as the account Id in
            // parentheses followed by its Name. In the returned SQL, a declaration matches a
            // ledger row either by the same specific payment type or, when its PaymentTypeId is 0,
            // by payment group and currency. The second branch adds declarations that no ledger
            // entry in their session's window matches, for sessions with ledger activity in the
            // date range, with Sales 0 and Diff equal to the declared amount. An open session gets
            // a NULL close date and terminal, since BETWEEN with a NULL upper bound matches
            // nothing.
            string infoEntornoGetAccountName = DbUtil.GetConcatExpression(
                "'('",
                "businessaccounts.Id",
                "') '",
                "businessaccounts.Name"
                );

            // For exclusion of "Failed calculation" diff, the filters must be added after ACCOUNTTYPE filter in these three cases (cashierclosing, incorrectwithdrawal and cashierclosingcorrection)
            return $@"
                SELECT 
                    cxConference.*,
                    xconfigterminals.Id AS Terminal,
                    ({string.Format(getMostSurelyTime, "b.CreationDate")}) AS CreationDate,
                    {infoEntornoGetAccountName} AS CashierAccountDescription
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
		                            WHEN x.PaymentGroup = 0 THEN '{Language.Translate(10163 /*Efectivo*/)?.Replace("'", "''")}'
		                            WHEN x.PaymentGroup = 1 THEN '{Language.Translate(20041 /*Tarjetas de Crédito*/)?.Replace("'", "''")}'
		                            WHEN x.PaymentGroup = 2 THEN '{Language.Translate(30137 /*Otros*/)?.Replace("'", "''")}'
		                        END
                            )	
                        END AS PaymentDescription,
                        bal.CurrencyId AS CurrencyId,
                        bal.BusinessAccountId AS BusinessAccountId,
                        cas.Id AS SessionId,
                        SUM(
                            CASE 
                                WHEN bal.BalanceType = 1 THEN {DbUtil.CastToDecimal("bal.Amount * -1", 12, 6)}
                                ELSE {DbUtil.CastToDecimal("bal.Amount", 12, 6)} 
                            END		
                        ) AS Sales,
                        {DbUtil.CastToDecimal("cd.Amount", 12, 6)} AS Declared,
                        ROUND(
                            {DbUtil.CastToDecimal("cd.Amount", 12, 6)} - SUM(
                                CASE 
                                    WHEN bal.BalanceType = 1 THEN {DbUtil.CastToDecimal("bal.Amount * -1", 12, 6)}
                                    ELSE {DbUtil.CastToDecimal("bal.Amount", 12, 6)} 
		                        END
                        ), 3) AS Diff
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
                    LEFT JOIN xconfigterminals ON xconfigterminals.Id = bal.Terminal
                    WHERE
    	                ba.Type = 1
                        AND DATE(bal.CreationDate) >= @initialDate
                        AND DATE(bal.CreationDate) <= @finalDate
                        AND (bal.MovementType != 6 OR bal.PaymentTypeId != 0)
                        { (hideCashierOpeningValue ? "AND bal.MovementType != 1" : "") }
                    GROUP BY
                        PaymentDescription,
                        bal.CurrencyId, 
                        bal.BusinessAccountId,
                        cas.Id
                    UNION
                        SELECT
			                c.Description AS PaymentDescription,
			                c.CurrencyId AS CurrencyId,
			                c2.CashierAccountId AS BusinessAccountId,
			                c2.Id AS SessionId,
			                0.000000 AS Sales,
			                {DbUtil.CastToDecimal("c.Amount", 12, 6)} AS Declared,
			                {DbUtil.CastToDecimal("c.Amount", 12, 6)} AS Diff
                        FROM (
	                        SELECT
                                DISTINCT(c.Id) AS SessionId
	                        FROM businessaccountledger bal 
	                        INNER JOIN cashieraccountsession c ON bal.BusinessAccountId = c.CashierAccountId
                                AND ((c.EndDate IS NOT NULL AND bal.CreationDate BETWEEN c.StartDate AND c.EndDate)
    		                        OR (c.EndDate IS NULL AND bal.CreationDate >= c.StartDate))
	                        WHERE
                                DATE(bal.CreationDate) >= @initialDate
                                AND DATE(bal.CreationDate) <= @finalDate
                        ) sessions 
                        INNER JOIN cashieraccountsession c2 ON c2.Id = sessions.SessionId
                        INNER JOIN cashieraccountsessiondeclarations c ON c2.Guid = c.CashierAccountSessionGuid
                        WHERE NOT EXISTS (
                            SELECT 1 FROM businessaccountledger b
                            LEFT JOIN xconfigpaymenttypes x2 ON x2.Id = b.PaymentTypeId
                            WHERE (x2.Id = c.PaymentTypeId OR (c.PaymentTypeId = 0 AND x2.PaymentGroup = c.PaymentGroupId AND b.CurrencyId = c.CurrencyId))
                                AND b.BusinessAccountId = c2.CashierAccountId
    	                        AND ((c2.EndDate IS NOT NULL AND b.CreationDate BETWEEN c2.StartDate AND c2.EndDate)
    		                        OR (c2.EndDate IS NULL AND b.CreationDate >= c2.StartDate))
                        )	  
                ) cxConference
                LEFT JOIN XConfigCurrency ON XConfigCurrency.Id = cxConference.CurrencyId
                LEFT JOIN xconfigterminals ON xconfigterminals.Id = (
                    {string.Format(getMostSurelyTime, "b.Terminal")}
                )
                LEFT JOIN businessaccounts ON businessaccounts.Id = cxConference.BusinessAccountId
                ORDER BY cxConference.SessionId;
            ";
        }
    }
}
