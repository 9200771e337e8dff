using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The figures of the day close (fecho do dia) for the days of application session from
    /// iniDate to finalDate (only the date counts): the whole company's (CDIA), one employee's
    /// (CDIAEMPR: filterParameter is the user who closed the document or made the movement) or
    /// one terminal's (CDIATERMINAL: filterParameter is the terminal), as DrawerControlProvider
    /// reads them. Sales are the documents of sale types that move the cashier, not deleted; a
    /// document whose type takes money out (credit notes) counts negative. Cashier movements are
    /// the business account ledger's: a debit puts money in, a credit takes it out.
    /// </summary>
    public class FDiaBO
    {
        private readonly DbUniversal _currentDb;

        public FDiaBO()
        {
            _currentDb = Db.CurrentDatabase;
        }

        #region Filters

        /// <summary>Sale documents of the period and of whom the close is for (alias h, type t).</summary>
        private static string SalesFilter(TipoFecho tipoDeFecho)
        {
            return " t.DocumentType = " + (int)EDocumentType.Sales + " AND t.CashierFlow <> 0 AND IFNULL(h.Deleted, 0) = 0"
                + " AND DATE(h.OsDate) BETWEEN DATE(@p_iniDate) AND DATE(@p_finalDate)"
                + Who(tipoDeFecho, "h.CloseUserId", "h.Terminal");
        }

        /// <summary>Lines of the sale documents of the period (alias b, header h, type t).</summary>
        private static string SalesLinesFrom(TipoFecho tipoDeFecho)
        {
            return " FROM DocumentsBodys AS b"
                + " INNER JOIN DocumentsHeaders AS h ON h.Guid = b.DocumentGuid"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " WHERE" + SalesFilter(tipoDeFecho) + " AND IFNULL(b.Deleted, 0) = 0";
        }

        private const string Sign = "(CASE WHEN t.CashierFlow = 2 THEN -1 ELSE 1 END)";

        /// <summary>Ledger movements of the period (alias l).</summary>
        private static string LedgerFilter(TipoFecho tipoDeFecho)
        {
            return " DATE(l.ApplicationSessionDate) BETWEEN DATE(@p_iniDate) AND DATE(@p_finalDate)"
                + Who(tipoDeFecho, "l.CreationUserId", "l.Terminal");
        }

        private const string LedgerSigned = "(CASE WHEN l.BalanceType = 1 THEN -l.Amount ELSE l.Amount END)";

        private static string Who(TipoFecho tipoDeFecho, string userColumn, string terminalColumn)
        {
            switch (tipoDeFecho)
            {
                case TipoFecho.CDIAEMPR:
                    return " AND " + userColumn + " = @p_filter";
                case TipoFecho.CDIATERMINAL:
                    return " AND " + terminalColumn + " = @p_filter";
                default:
                    return string.Empty;
            }
        }

        private DataTable Query(string sql, DateTime iniDate, DateTime finalDate, int filterParameter)
        {
            return _currentDb.GetDataTable(sql,
                _currentDb.CreateParameter("@p_iniDate", iniDate),
                _currentDb.CreateParameter("@p_finalDate", finalDate),
                _currentDb.CreateParameter("@p_filter", filterParameter));
        }

        #endregion

        #region Documents

        /// <summary>Per document type and series: the first and last number issued and how many (every sale type).</summary>
        public DataTable GetDailyDocumentsSeries(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT h.DocumentTypeId, t.Description AS DocumentType, h.SerieId, s.Description AS Serie,"
                + " MIN(h.Number) AS FirstNumber, MAX(h.Number) AS LastNumber, COUNT(*) AS Documents"
                + " FROM DocumentsHeaders AS h"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN XConfigDocumentsSeries AS s ON s.Id = h.SerieId"
                + " WHERE t.DocumentType = " + (int)EDocumentType.Sales
                + " AND DATE(h.OsDate) BETWEEN DATE(@p_iniDate) AND DATE(@p_finalDate)"
                + Who(tipoDeFecho, "h.CloseUserId", "h.Terminal")
                + " GROUP BY h.DocumentTypeId, t.Description, h.SerieId, s.Description ORDER BY h.DocumentTypeId, h.SerieId;";
            return Query(sql, iniDate, finDate, filterParameter);
        }

        /// <summary>Per document type and series: how many sale documents and their total.</summary>
        public DataTable GetDailyTotalDocumentsBySeries(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT h.DocumentTypeId, t.Description AS DocumentType, h.SerieId, s.Description AS Serie,"
                + " COUNT(*) AS Documents, SUM(" + Sign + " * h.Total) AS Total"
                + " FROM DocumentsHeaders AS h"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN XConfigDocumentsSeries AS s ON s.Id = h.SerieId"
                + " WHERE" + SalesFilter(tipoDeFecho)
                + " GROUP BY h.DocumentTypeId, t.Description, h.SerieId, s.Description ORDER BY h.DocumentTypeId, h.SerieId;";
            return Query(sql, iniDate, finDate, filterParameter);
        }

        /// <summary>Per terminal: how many sale documents and their total.</summary>
        public DataTable GetDailyTotalByTerminals(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT h.Terminal, IFNULL(x.Description, '') AS TerminalName, COUNT(*) AS Documents, SUM(" + Sign + " * h.Total) AS Total"
                + " FROM DocumentsHeaders AS h"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN XConfigTerminals AS x ON x.Id = h.Terminal"
                + " WHERE" + SalesFilter(tipoDeFecho)
                + " GROUP BY h.Terminal, x.Description ORDER BY h.Terminal;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>Per sale zone (of the table the document was made on): documents and total.</summary>
        public DataTable GetDailyTotalByZones(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT IFNULL(z.Id, 0) AS SaleZoneId, IFNULL(z.Description, '') AS SaleZone, COUNT(*) AS Documents, SUM(" + Sign + " * h.Total) AS Total"
                + " FROM DocumentsHeaders AS h"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN XConfigSaleZonesAreaObjects AS o ON o.Id = h.SaleZoneAreaObjectId"
                + " LEFT JOIN XConfigSaleZonesAreas AS a ON a.Id = o.SaleZoneAreaId"
                + " LEFT JOIN XConfigSaleZones AS z ON z.Id = a.SaleZoneId"
                + " WHERE" + SalesFilter(tipoDeFecho)
                + " GROUP BY z.Id, z.Description ORDER BY z.Id;";
            return Query(sql, iniDate, finDate, filterParameter);
        }

        /// <summary>Per employee who closed (invoiced) the documents: documents and total.</summary>
        public DataTable GetDailyEmployeeTotal(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            return TotalByUser("h.CloseUserId", iniDate, finalDate, tipoDeFecho, filterParameter);
        }

        /// <summary>Per employee who made (ordered) the documents: documents and total.</summary>
        public DataTable GetDailyCreationEmployeeTotals(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            return TotalByUser("h.CreationUserId", iniDate, finalDate, tipoDeFecho, filterParameter);
        }

        private DataTable TotalByUser(string userColumn, DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT " + userColumn + " AS UserId, IFNULL(u.Name, '') AS UserName, COUNT(*) AS Documents, SUM(" + Sign + " * h.Total) AS Total"
                + " FROM DocumentsHeaders AS h"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN Users AS u ON u.Id = " + userColumn
                + " WHERE" + SalesFilter(tipoDeFecho)
                + " GROUP BY " + userColumn + ", u.Name ORDER BY " + userColumn + ";";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>Per employee who closed the documents: the discounts given (lines and document).</summary>
        public DataTable GetDailyDiscountByUser(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT h.CloseUserId AS UserId, IFNULL(u.Name, '') AS UserName, COUNT(*) AS Documents, SUM(" + Sign + " * IFNULL(h.TotalDiscounts, 0)) AS TotalDiscounts"
                + " FROM DocumentsHeaders AS h"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN Users AS u ON u.Id = h.CloseUserId"
                + " WHERE" + SalesFilter(tipoDeFecho) + " AND IFNULL(h.TotalDiscounts, 0) <> 0"
                + " GROUP BY h.CloseUserId, u.Name ORDER BY h.CloseUserId;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>The documents cancelled in the period (DocHeadersCanceled), one row each.</summary>
        public DataTable GetDailyCanceledDocuments(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT c.DocumentTypeId, IFNULL(t.Description, '') AS DocumentType, c.SerieId, c.Number, c.Terminal,"
                + " c.CloseUserId AS UserId, IFNULL(u.Name, '') AS UserName, c.CloseDate, c.Total"
                + " FROM DocHeadersCanceled AS c"
                + " LEFT JOIN XConfigDocumentsTypes AS t ON t.Id = c.DocumentTypeId"
                + " LEFT JOIN Users AS u ON u.Id = c.CloseUserId"
                + " WHERE DATE(c.OsDate) BETWEEN DATE(@p_iniDate) AND DATE(@p_finalDate)"
                + Who(tipoDeFecho, "c.CloseUserId", "c.Terminal")
                + " ORDER BY c.CloseDate;";
            return Query(sql, iniDate, finDate, filterParameter);
        }

        /// <summary>The lines cancelled in the period (DocBodysCanceled), per item: quantity and value.</summary>
        public DataTable GetDailyCanceledProduts(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT c.ItemKeyId, c.ItemDescription AS Description, SUM(c.Quantity) AS Quantity, SUM(c.Total) AS Total"
                + " FROM DocBodysCanceled AS c"
                + " WHERE DATE(c.SessionDate) BETWEEN DATE(@p_iniDate) AND DATE(@p_finalDate)"
                + Who(tipoDeFecho, "c.CloseUserId", "c.Terminal")
                + " GROUP BY c.ItemKeyId, c.ItemDescription ORDER BY c.ItemDescription;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        #endregion

        #region Lines

        /// <summary>Per tax rate: the net base, the tax and the total of the sale lines.</summary>
        public DataTable GetDailyInvoiceTaxResume(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT b.TaxValue, SUM(" + Sign + " * b.TotalNetAmount) AS NetAmount, SUM(" + Sign + " * b.TotalTaxAmount) AS TaxAmount,"
                + " SUM(" + Sign + " * b.TotalAmount) AS Total"
                + SalesLinesFrom(tipoDeFecho)
                + " GROUP BY b.TaxValue ORDER BY b.TaxValue;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>The lines given as offers, per item: quantity and the value at retail price.</summary>
        public DataTable GetDailyTotalOffers(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT b.ItemKeyId, b.ItemDescription AS Description, SUM(" + Sign + " * b.Quantity) AS Quantity,"
                + " SUM(" + Sign + " * b.Quantity * b.RetailPrice) AS Total"
                + SalesLinesFrom(tipoDeFecho) + " AND b.IsOffer = 1"
                + " GROUP BY b.ItemKeyId, b.ItemDescription ORDER BY b.ItemDescription;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>Per item group: quantity and total of the sale lines.</summary>
        public DataTable GetDailyTotalByItemGroup(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT b.ItemGroupId, IFNULL(g.Description, '') AS ItemGroup, SUM(" + Sign + " * b.Quantity) AS Quantity,"
                + " SUM(" + Sign + " * b.TotalAmount) AS Total"
                + SalesLinesFrom(tipoDeFecho).Replace(" WHERE", " LEFT JOIN ItemsGroups AS g ON g.Id = b.ItemGroupId WHERE")
                + " GROUP BY b.ItemGroupId, g.Description ORDER BY b.ItemGroupId;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>
        /// Per item (PLU): quantity and total of the sale lines, with the line's sort level (menu
        /// components below their menu) and the item type.
        /// </summary>
        public DataTable GetDailyTotalPLU(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT IFNULL(b.SortLevel, 0) AS ItemSortLevel, IFNULL(b.ItemType, 0) AS ItemType, b.ItemDescription AS Description, b.ItemKeyId AS PLU,"
                + " SUM(" + Sign + " * b.Quantity) AS Quantity, SUM(" + Sign + " * b.TotalAmount) AS Total"
                + SalesLinesFrom(tipoDeFecho)
                + " GROUP BY IFNULL(b.SortLevel, 0), IFNULL(b.ItemType, 0), b.ItemDescription, b.ItemKeyId ORDER BY ItemSortLevel, Description;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        #endregion

        #region Totals

        /// <summary>
        /// The sales total, the service tax charged, the sales without it, and of the deliveries
        /// (table Delivery) closed in the period their total and the delivery fee lines.
        /// </summary>
        public void GetDailyTotals(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter,
            out decimal totalSales, out decimal totalServiceTaxes, out decimal totalSalesWithoutServiceTaxes,
            out decimal totalDeliverySales, out decimal totalDeliveryTaxes)
        {
            DataTable sales = Query("SELECT IFNULL(SUM(" + Sign + " * h.Total), 0) AS Total, IFNULL(SUM(" + Sign + " * IFNULL(h.TotalServiceTax, 0)), 0) AS ServiceTax"
                + " FROM DocumentsHeaders AS h INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId WHERE" + SalesFilter(tipoDeFecho) + ";",
                iniDate, finalDate, filterParameter);
            totalSales = Convert.ToDecimal(sales.Rows[0]["Total"]);
            totalServiceTaxes = Convert.ToDecimal(sales.Rows[0]["ServiceTax"]);
            totalSalesWithoutServiceTaxes = totalSales - totalServiceTaxes;

            string deliveryWho = Who(tipoDeFecho, "d.EmployeeId", "d.TerminalId");
            DataTable deliveries = Query("SELECT IFNULL(SUM(d.Total), 0) AS Total,"
                + " IFNULL(SUM((SELECT SUM(b.TotalAmount) FROM DocumentsBodys AS b"
                + "     WHERE b.Number = d.DocumentNumber AND b.Terminal = d.TerminalId AND DATE(b.SessionDate) = DATE(d.CloseDate)"
                + "     AND b.ItemKeyId = CAST(d.DeliveryTaxItemId AS CHAR) AND IFNULL(b.Deleted, 0) = 0)), 0) AS Taxes"
                + " FROM Delivery AS d WHERE DATE(d.CloseDate) BETWEEN DATE(@p_iniDate) AND DATE(@p_finalDate)" + deliveryWho + ";",
                iniDate, finalDate, filterParameter);
            totalDeliverySales = Convert.ToDecimal(deliveries.Rows[0]["Total"]);
            totalDeliveryTaxes = Convert.ToDecimal(deliveries.Rows[0]["Taxes"]);
        }

        /// <summary>The customers served (persons on the documents), the sales and the average per customer.</summary>
        public DataTable GetDailyAveragePeople(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT COUNT(*) AS Documents, IFNULL(SUM(IFNULL(h.NumberPersons, 0)), 0) AS Persons, IFNULL(SUM(" + Sign + " * h.Total), 0) AS Total,"
                + " IFNULL(SUM(" + Sign + " * h.Total) / NULLIF(SUM(IFNULL(h.NumberPersons, 0)), 0), 0) AS AveragePerPerson"
                + " FROM DocumentsHeaders AS h INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId WHERE" + SalesFilter(tipoDeFecho) + ";";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>The tables still open (with a total) now: of the terminal, or all for the others.</summary>
        public DataTable GetOpenTables(TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT o.Id, o.Description, o.Terminal, IFNULL(o.NumberPersons, 0) AS NumberPersons, o.Total"
                + " FROM XConfigSaleZonesAreaObjects AS o WHERE IFNULL(o.Total, 0) <> 0"
                + (tipoDeFecho == TipoFecho.CDIATERMINAL ? " AND o.Terminal = @p_filter" : string.Empty)
                + " ORDER BY o.Id;";
            return _currentDb.GetDataTable(sql, _currentDb.CreateParameter("@p_filter", filterParameter));
        }

        /// <summary>The total of the tables still open.</summary>
        public decimal GetTotalOpen(TipoFecho tipoDeFecho, int filterParameter)
        {
            return GetOpenTables(tipoDeFecho, filterParameter).AsEnumerable().Sum(r => r.IsNull("Total") ? 0 : Convert.ToDecimal(r["Total"]));
        }

        /// <summary>The customers' current account debits (Type D) of the period, and their total.</summary>
        public DataTable GetDailyCheckingAccountDebit(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter, out decimal totalDebit)
        {
            DataTable dt = CheckingAccount("D", iniDate, finDate, tipoDeFecho, filterParameter);
            totalDebit = dt.AsEnumerable().Sum(r => Convert.ToDecimal(r["Total"]));
            return dt;
        }

        /// <summary>The customers' current account credits (Type C) of the period, and their total.</summary>
        public DataTable GetDailyCheckingAccountCredit(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter, out decimal totalCredit)
        {
            DataTable dt = CheckingAccount("C", iniDate, finDate, tipoDeFecho, filterParameter);
            totalCredit = dt.AsEnumerable().Sum(r => Convert.ToDecimal(r["Total"]));
            return dt;
        }

        /// <summary>
        /// Current account movements of the period, per customer. A movement belongs to an
        /// employee or terminal through the document it came from.
        /// </summary>
        private DataTable CheckingAccount(string type, DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string who = Who(tipoDeFecho, "h.CloseUserId", "h.Terminal");
            string sql = "SELECT c.CustomerKeyId, c.CustomerName, COUNT(*) AS Movements, SUM(c.Total) AS Total"
                + " FROM CheckingAccountCustomers AS c"
                + (who.Length > 0 ? " INNER JOIN DocumentsHeaders AS h ON h.DocumentTypeId = c.DocumentTypeId AND h.SerieId = c.SerieId AND h.Number = c.DocNumber" : string.Empty)
                + " WHERE c.Type = @p_type AND DATE(c.RegisterDate) BETWEEN DATE(@p_iniDate) AND DATE(@p_finalDate)" + who
                + " GROUP BY c.CustomerKeyId, c.CustomerName ORDER BY c.CustomerName;";
            return _currentDb.GetDataTable(sql,
                _currentDb.CreateParameter("@p_type", type),
                _currentDb.CreateParameter("@p_iniDate", iniDate),
                _currentDb.CreateParameter("@p_finalDate", finDate),
                _currentDb.CreateParameter("@p_filter", filterParameter));
        }

        #endregion

        #region Payments

        /// <summary>Per terminal and payment type: what the sale documents were paid with.</summary>
        public DataTable GetPaymentResume(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT h.Terminal, IFNULL(x.Description, '') AS TerminalName, p.PaymentTypeId, IFNULL(pt.Description, '') AS PaymentType,"
                + " SUM(" + Sign + " * (CASE WHEN IFNULL(p.IsChange, 0) = 1 THEN -p.Total ELSE p.Total END)) AS Total"
                + " FROM InvoicePaymentDetails AS p"
                + " INNER JOIN DocumentsHeaders AS h ON h.DocumentTypeId = p.DocumentTypeId AND h.SerieId = p.SerieId AND h.Number = p.InvoiceNumber"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN XConfigTerminals AS x ON x.Id = h.Terminal"
                + " LEFT JOIN XConfigPaymentTypes AS pt ON pt.Id = p.PaymentTypeId"
                + " WHERE" + SalesFilter(tipoDeFecho)
                + " GROUP BY h.Terminal, x.Description, p.PaymentTypeId, pt.Description ORDER BY h.Terminal, p.PaymentTypeId;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>The rows of GetPaymentResume added up per payment type, whatever the terminal.</summary>
        public DataTable GetPaymentResumeGrouped(DataTable paymentResume)
        {
            DataTable result = new DataTable();
            result.Columns.Add("PaymentTypeId", typeof(int));
            result.Columns.Add("PaymentType", typeof(string));
            result.Columns.Add("Total", typeof(decimal));
            if (paymentResume == null || !paymentResume.Columns.Contains("PaymentTypeId"))
                return result;

            foreach (var group in paymentResume.AsEnumerable().GroupBy(r => Convert.ToInt32(r["PaymentTypeId"])).OrderBy(g => g.Key))
            {
                result.Rows.Add(group.Key, group.First()["PaymentType"].ToString(),
                    group.Sum(r => r.IsNull("Total") ? 0 : Convert.ToDecimal(r["Total"])));
            }
            return result;
        }

        /// <summary>Per payment type: what came in and what went out with the sale documents, apart.</summary>
        public DataTable GetPaymentResumeDistinctFlow(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT p.PaymentTypeId, IFNULL(pt.Description, '') AS PaymentType,"
                + " SUM(CASE WHEN t.CashierFlow = 2 OR IFNULL(p.IsChange, 0) = 1 THEN 0 ELSE p.Total END) AS TotalIn,"
                + " SUM(CASE WHEN t.CashierFlow = 2 OR IFNULL(p.IsChange, 0) = 1 THEN p.Total ELSE 0 END) AS TotalOut"
                + " FROM InvoicePaymentDetails AS p"
                + " INNER JOIN DocumentsHeaders AS h ON h.DocumentTypeId = p.DocumentTypeId AND h.SerieId = p.SerieId AND h.Number = p.InvoiceNumber"
                + " INNER JOIN XConfigDocumentsTypes AS t ON t.Id = h.DocumentTypeId"
                + " LEFT JOIN XConfigPaymentTypes AS pt ON pt.Id = p.PaymentTypeId"
                + " WHERE" + SalesFilter(tipoDeFecho)
                + " GROUP BY p.PaymentTypeId, pt.Description ORDER BY p.PaymentTypeId;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        #endregion

        #region Cashier

        /// <summary>The money put in and taken out by hand (inlets, outlets, depletions, manual movements), one row each.</summary>
        public DataTable GetDailyCxMoneyMovements(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            return LedgerRows(new[] { CashierMovementType.Inlet, CashierMovementType.Outlet, CashierMovementType.Depletion, CashierMovementType.ManualMovement },
                iniDate, finalDate, tipoDeFecho, filterParameter);
        }

        /// <summary>The money taken out (outlets and depletions), one row each.</summary>
        public DataTable GetDailyCxOutingMovements(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            return LedgerRows(new[] { CashierMovementType.Outlet, CashierMovementType.Depletion }, iniDate, finalDate, tipoDeFecho, filterParameter);
        }

        private DataTable LedgerRows(CashierMovementType[] types, DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT l.Id, l.CreationDate, l.Terminal, l.CreationUserId AS UserId, IFNULL(u.Name, '') AS UserName, l.MovementType,"
                + " l.PaymentTypeId, IFNULL(pt.Description, '') AS PaymentType, l.Comments, " + LedgerSigned + " AS Amount"
                + " FROM BusinessAccountLedger AS l"
                + " LEFT JOIN Users AS u ON u.Id = l.CreationUserId"
                + " LEFT JOIN XConfigPaymentTypes AS pt ON pt.Id = l.PaymentTypeId"
                + " WHERE l.MovementType IN (" + string.Join(", ", types.Select(t => ((int)t).ToString())) + ") AND" + LedgerFilter(tipoDeFecho)
                + " ORDER BY l.CreationDate;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>Per cashier account, movement type and payment type: in, out and balance.</summary>
        public DataTable GetDailyCxMovements(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT l.BusinessAccountId, l.MovementType, l.PaymentTypeId, IFNULL(pt.Description, '') AS PaymentType,"
                + " SUM(CASE WHEN l.BalanceType = 1 THEN 0 ELSE l.Amount END) AS TotalIn,"
                + " SUM(CASE WHEN l.BalanceType = 1 THEN l.Amount ELSE 0 END) AS TotalOut,"
                + " SUM(" + LedgerSigned + ") AS Balance"
                + " FROM BusinessAccountLedger AS l LEFT JOIN XConfigPaymentTypes AS pt ON pt.Id = l.PaymentTypeId"
                + " WHERE l.MovementType <> " + (int)CashierMovementType.Declared + " AND" + LedgerFilter(tipoDeFecho)
                + " GROUP BY l.BusinessAccountId, l.MovementType, l.PaymentTypeId, pt.Description ORDER BY l.BusinessAccountId, l.MovementType, l.PaymentTypeId;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>Per payment type: in, out and balance of every cashier movement.</summary>
        public DataTable GetDailyCxMovementsGrouped(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string sql = "SELECT l.PaymentTypeId, IFNULL(pt.Description, '') AS PaymentType,"
                + " SUM(CASE WHEN l.BalanceType = 1 THEN 0 ELSE l.Amount END) AS TotalIn,"
                + " SUM(CASE WHEN l.BalanceType = 1 THEN l.Amount ELSE 0 END) AS TotalOut,"
                + " SUM(" + LedgerSigned + ") AS Balance"
                + " FROM BusinessAccountLedger AS l LEFT JOIN XConfigPaymentTypes AS pt ON pt.Id = l.PaymentTypeId"
                + " WHERE l.MovementType <> " + (int)CashierMovementType.Declared + " AND" + LedgerFilter(tipoDeFecho)
                + " GROUP BY l.PaymentTypeId, pt.Description ORDER BY l.PaymentTypeId;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        /// <summary>
        /// The cashier check: per payment type, what the movements say should be there (the
        /// closings left out), what was declared (counted) at the close of the sessions the
        /// movements belong to, for the payment type or for its payment group and currency, and
        /// the difference (declared minus expected).
        /// </summary>
        public DataTable GetDailyCxMovementsDifferences(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter)
        {
            string movements = " l.MovementType <> " + (int)CashierMovementType.Closing + " AND" + LedgerFilter(tipoDeFecho);
            string declared = "SELECT m.PaymentTypeId, SUM(m.Amount) AS Amount FROM (SELECT DISTINCT l.PaymentTypeId, d.Id, d.Amount FROM BusinessAccountLedger AS l"
                + " INNER JOIN CashierAccountSession AS s ON s.CashierAccountId = l.BusinessAccountId AND l.CreationDate BETWEEN s.StartDate AND s.EndDate"
                + " LEFT JOIN XConfigPaymentTypes AS x ON x.Id = l.PaymentTypeId"
                + " INNER JOIN CashierAccountSessionDeclarations AS d ON d.CashierAccountSessionGuid = s.Guid"
                + " AND ((d.PaymentTypeId <> 0 AND d.PaymentTypeId = l.PaymentTypeId) OR (d.PaymentTypeId = 0 AND d.PaymentGroupId = x.PaymentGroup AND d.CurrencyId = l.CurrencyId))"
                + " WHERE" + movements + ") AS m GROUP BY m.PaymentTypeId";
            string sql = "SELECT l.PaymentTypeId, IFNULL(pt.Description, '') AS PaymentType, SUM(" + LedgerSigned + ") AS Expected,"
                + " IFNULL(dc.Amount, 0) AS Declared, IFNULL(dc.Amount, 0) - SUM(" + LedgerSigned + ") AS Difference"
                + " FROM BusinessAccountLedger AS l LEFT JOIN XConfigPaymentTypes AS pt ON pt.Id = l.PaymentTypeId"
                + " LEFT JOIN (" + declared + ") AS dc ON dc.PaymentTypeId = l.PaymentTypeId"
                + " WHERE" + movements
                + " GROUP BY l.PaymentTypeId, pt.Description, dc.Amount ORDER BY l.PaymentTypeId;";
            return Query(sql, iniDate, finalDate, filterParameter);
        }

        #endregion
    }
}
