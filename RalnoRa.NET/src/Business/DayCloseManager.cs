/*
 * Gates each day-close report query on whether its block is enabled, forwarding enabled requests
 * to FDiaBO and returning an empty DataTable otherwise. Block statuses are loaded once in the
 * constructor and read by every getter through GetStatus. Some queries feed two blocks and run
 * when either block is enabled. GetDailyTotals runs with no block check, and GetTotalOpen also
 * depends on a terminal setting. GetDailyTotalPLU returns a column-only table when disabled, and
 * GetDrawerAccesses queries a separate drawer provider.
 */
using System;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business {
    /// <summary>
    /// Checks whether each day close block is enabled and returns its prepared DataTable,
    /// or an empty table when the block is disabled.
    /// </summary>
    public class DayCloseManager {
        readonly FDiaBO              _fDiaBo;
        /// <summary>
        /// Holds the enabled or disabled state of each DayCloseBlocks value and is consulted before
        /// every gated query.
        /// </summary>
        readonly DayCloseBlockStatus _statusGetter;
        public DayCloseManager() {
            _fDiaBo      = new FDiaBO();
            _statusGetter = new DayCloseBlockStatus();
            // Load runs here, before any getter can be called, so every GetStatus check reads
            // statuses that are already loaded.
            _statusGetter.Load();
		}

		/************************** START FDIA GETTERS **************************/
		public DataTable GetDailyDocumentsSeries(DateTime iniDate,
													DateTime finDate,
													TipoFecho tipoDeFecho,
													int filterParameter) {
			// The disabled path returns a DataTable with no columns and no rows, so callers must
			// not rely on a schema being present when a block is off.
			if(!_statusGetter.GetStatus(DayCloseBlocks.DocumentCounters)) return new DataTable();
			return _fDiaBo.GetDailyDocumentsSeries(iniDate, finDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyTotalByTerminals(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.TerminalTotalSales)) return new DataTable();
			return _fDiaBo.GetDailyTotalByTerminals(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetPaymentResume(DateTime iniDate,
			DateTime               finalDate,
			TipoFecho              tipoDeFecho,
			int                    filterParameter) {
			// Both payment blocks use this query, so it runs if either is enabled.
			// GetPaymentResumeGrouped takes a payment resume table as input, so the per-type block
			// also needs this data.
			if(!_statusGetter.GetStatus(DayCloseBlocks.TotalByPaymentTypeAndTerminal)
			&& !_statusGetter.GetStatus(DayCloseBlocks.TotalByPaymentTypes)) return new DataTable();
			return _fDiaBo.GetPaymentResume(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		/// <summary>
		/// Only the per-type block gates grouping; the input is expected to be a table returned by
		/// GetPaymentResume. With the per-type block off, an empty table is returned even when
		/// paymentResume has rows.
		/// </summary>
		public DataTable GetPaymentResumeGrouped(DataTable paymentResume) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.TotalByPaymentTypes)) return new DataTable();
			return _fDiaBo.GetPaymentResumeGrouped(paymentResume);
		}

		public DataTable GetPaymentResumeDistinctFlow(DateTime iniDate,
			DateTime                                         finalDate,
			TipoFecho                                        tipoDeFecho,
			int                                              filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.TotalByPaymentTypesDistinctFlow))
				return new DataTable();
			return _fDiaBo.GetPaymentResumeDistinctFlow(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyTotalDocumentsBySeries(
			DateTime iniDate,
			DateTime finDate,
			TipoFecho tipoDeFecho,
			int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.TotalByDocumentTypeAndSeries))
				return new DataTable();
			return _fDiaBo.GetDailyTotalDocumentsBySeries(iniDate, finDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyCxMoneyMovements(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.CashMovements)) return new DataTable();
			return _fDiaBo.GetDailyCxMoneyMovements(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyCxOutingMovements(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.CashierOut)) return new DataTable();
			return _fDiaBo.GetDailyCxOutingMovements(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyCxMovements(DateTime iniDate,
													DateTime finalDate,
													TipoFecho tipoDeFecho,
													int filterParameter) {
			// The cashier movement data is fetched when either the detailed or the grouped cashier
			// block is enabled. If only the grouped block is on, this still runs alongside
			// GetDailyCxMovementsGrouped.
			if(!_statusGetter.GetStatus(DayCloseBlocks.CashierMovements)
			&& !_statusGetter.GetStatus(DayCloseBlocks.CashierMovementsGrouped)) return new DataTable();
			return _fDiaBo.GetDailyCxMovements(iniDate, finalDate, tipoDeFecho, filterParameter);
		}	
		
		public DataTable GetDailyCxMovementsGrouped(DateTime iniDate,
			DateTime                                         finalDate,
			TipoFecho                                        tipoDeFecho,
			int                                              filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.CashierMovementsGrouped))
				return new DataTable();
			return _fDiaBo.GetDailyCxMovementsGrouped(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyCxMovementsDiferences(DateTime iniDate,
													DateTime finalDate,
													TipoFecho tipoDeFecho,
													int filterParameter) {
			// The CashierCheck block gates the differences query, which FDiaBO exposes under the
			// spelling GetDailyCxMovementsDifferences.
			if(!_statusGetter.GetStatus(DayCloseBlocks.CashierCheck)) return new DataTable();
			return _fDiaBo.GetDailyCxMovementsDifferences(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyTotalByZones(DateTime iniDate,
												DateTime finDate,
												TipoFecho tipoDeFecho,
												int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.ZoneTotal)) return new DataTable();
			return _fDiaBo.GetDailyTotalByZones(iniDate, finDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyEmployeeTotal(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.TotalUserInvoices)) return new DataTable();
			return _fDiaBo.GetDailyEmployeeTotal(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyCreationEmployeeTotals(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.TotalUserOrders)) return new DataTable();
			return _fDiaBo.GetDailyCreationEmployeeTotals(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyDiscountByUser(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.Discounts)) return new DataTable();
			return _fDiaBo.GetDailyDiscountByUser(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyCanceledProduts(DateTime iniDate,
													DateTime finalDate,
													TipoFecho tipoDeFecho,
													int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.CancelledMovements)) return new DataTable();
			return _fDiaBo.GetDailyCanceledProduts(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetOpenTables(TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.OpenTables)) return new DataTable();
			return _fDiaBo.GetOpenTables(tipoDeFecho, filterParameter);
		}
		public decimal GetTotalOpen(TipoFecho tipoDeFecho, int filterParameter) {
			// Zero is returned only when the OpenTables block is disabled and CloseMessages is
			// true. For example, with the block off and CloseMessages false, the open total is
			// still computed, so this getter does not follow the same gating as GetOpenTables.
			if(!_statusGetter.GetStatus(DayCloseBlocks.OpenTables) && IniFile.TerminalConfiguration.CloseMessages)
				 return 0;
			return _fDiaBo.GetTotalOpen(tipoDeFecho, filterParameter);
		}
		public DataTable GetDailyCanceledDocuments(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.CancelledInvoices)) return new DataTable();
			return _fDiaBo.GetDailyCanceledDocuments(iniDate, finDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyCheckingAccountDebit(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter, out decimal totalDebit) {
			// C# requires out parameters to be assigned on every path, so the total starts at 0.
			// The disabled path reports a debit total of 0 together with an empty table.
			totalDebit = 0;
			if(!_statusGetter.GetStatus(DayCloseBlocks.CheckingAccountDebit)) return new DataTable();
			return _fDiaBo.GetDailyCheckingAccountDebit(iniDate, finDate, tipoDeFecho, filterParameter, out totalDebit);
		}

		public DataTable GetDailyCheckingAccountCredit(DateTime iniDate, DateTime finDate, TipoFecho tipoDeFecho, int filterParameter, out decimal totalCredit) {
			// The credit total starts at 0 for the same reason, and stays 0 whenever the
			// CheckingAccountCredit block is disabled.
			totalCredit = 0;
			if(!_statusGetter.GetStatus(DayCloseBlocks.CheckingAccountCredit)) return new DataTable();
			return _fDiaBo.GetDailyCheckingAccountCredit(iniDate, finDate, tipoDeFecho, filterParameter, out totalCredit);
		}

		public DataTable GetDailyInvoiceTaxResume(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.SalesTaxReport)) return new DataTable();
			return _fDiaBo.GetDailyInvoiceTaxResume(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDailyTotalOffers(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.OfferTotal)) return new DataTable();
			return _fDiaBo.GetDailyTotalOffers(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public void GetDailyTotals(DateTime iniDate,
													DateTime finalDate,
													TipoFecho tipoDeFecho,
													int filterParameter,
													out decimal totalSales,
													out decimal totalServiceTaxes,
													out decimal totalSalesWithoutServiceTaxes,
													out decimal totalDeliverySales,
													out decimal totalDeliveryTaxes) {
			// These zeroes satisfy the out-parameter rule but are overwritten by the FDiaBO call
			// below. No block status is checked, so daily totals are computed on every call
			// regardless of configuration.
			totalSales                    = 0;
			totalServiceTaxes             = 0;
			totalSalesWithoutServiceTaxes = 0;
			totalDeliverySales            = 0;
			totalDeliveryTaxes            = 0;
			_fDiaBo.GetDailyTotals(iniDate,
													finalDate,
													tipoDeFecho,
													filterParameter,
													out totalSales,
													out totalServiceTaxes,
													out totalSalesWithoutServiceTaxes,
													out totalDeliverySales,
													out totalDeliveryTaxes);
		}

		public DataTable GetDailyAveragePeople(
			DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.CustomerAverageConsumption))
				return new DataTable();
			return _fDiaBo.GetDailyAveragePeople(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		public DataTable GetDrawerAccesses(DateTime sessionDate, TipoFecho tipoFecho, int fdiaParameter) {
			if (!_statusGetter.GetStatus(DayCloseBlocks.DrawerOpeningReport)) return new DataTable();
			// A new DrawerControlProvider is created on each call instead of going through FDiaBO.
			// The session date alone selects the data here, unlike the date-range queries above.
			var drawerControl = new Data.DrawerControlProvider();
			return drawerControl.GetCountersFromSession(sessionDate, tipoFecho, fdiaParameter);
		}

		public DataTable GetDailyTotalByItemGroup(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			if(!_statusGetter.GetStatus(DayCloseBlocks.FamilyTotals)) return new DataTable();
			return _fDiaBo.GetDailyTotalByItemGroup(iniDate, finalDate, tipoDeFecho, filterParameter);
		}

		/// <summary>
		/// Unlike the other getters, the disabled path returns a table with a fixed schema instead
		/// of an empty one, so column-based consumers still find the expected columns.
		/// </summary>
		public DataTable GetDailyTotalPLU(DateTime iniDate, DateTime finalDate, TipoFecho tipoDeFecho, int filterParameter) {
			// This table is built on every call but returned only when both item blocks are
			// disabled. In that case it has the four columns below and zero rows; otherwise
			// FDiaBO's table is returned.
			var    dt           = new DataTable();
			var    column       = new DataColumn("ItemSortLevel", typeof(int));
			var    column2      = new DataColumn("ItemType", typeof(int));
			var    column3      = new DataColumn("Description", typeof(string));
			var    column4      = new DataColumn("PLU", typeof(string));
			dt.Columns.Add(column);
			dt.Columns.Add(column2);
			dt.Columns.Add(column3);
			dt.Columns.Add(column4);
			// Item totals and menu item totals share this query, so it runs if either block is
			// enabled.
			if(!_statusGetter.GetStatus(DayCloseBlocks.ItemTotals)
			&& !_statusGetter.GetStatus(DayCloseBlocks.MenuItemTotals)) return dt;
			return _fDiaBo.GetDailyTotalPLU(iniDate, finalDate, tipoDeFecho, filterParameter);
		}
	}
}
