/*
 * Runs two xUnit tests against the shared database from Db.CurrentDatabase. Each test inserts its
 * own sales documents through InsertDocument, runs a business object on them and deletes its rows
 * in a finally block. The export test loads the terminal and the GlobalVars lists and maps keys to
 * accounts. It then exports April 2025 three times and reads the fixed-width journal file. The
 * validator test makes one balanced and one unbalanced document on the session date and reads the
 * validator's private report by reflection.
 */
using System;
using System.IO;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Accounting export: ContaPlusExportationManager writing the journal of a period's sales
    /// documents, and AccountingValidatorBO checking the documents of the session day, on the
    /// program's own schema (the widgets' database).
    /// </summary>
    [Collection("Widgets")]
    public class AccountingExportTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this is read once per test, and every
        /// insert, query and cleanup below goes through it.
        /// </summary>
        readonly DbUniversal _db = Db.CurrentDatabase;

        /// <summary>
        /// Writes one header and one line (line Id equal to the number) with serie 1, type 1, item
        /// A1 and 10 net plus 2.3 tax fixed; only the header total and the line's Total and
        /// TotalAmount vary. Passing 15 against 12.3 makes a document whose lines do not add up.
        /// </summary>
        void InsertDocument(int number, DateTime date, decimal headerTotal, decimal lineTotal)
        {
            _db.ExecuteCommand(
                "insert into documentsheaders (Terminal, NumDocCx, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, OsDate, CreationDate, CloseDate, CreationUserId, " +
                "EntityKeyId, CurrencyId, CurrencyRate, PaymentType, DocumentTypeId, Guid, CashierFlow, Total, TotalIncome, TotalTaxes, TotalNetAmount, TotalTaxAmount, NumberPersons, HasTaxIncludedPrices) " +
                "values (1, 1, 1, 1, 0, 1, @p_n, @p_d, @p_d, @p_d, 1, '0', 1, 1, 1, 1, UUID(), 1, @p_t, 10, 2.3, 10, 2.3, 0, 1);",
                _db.CreateParameter("@p_n", number), _db.CreateParameter("@p_d", date), _db.CreateParameter("@p_t", headerTotal));
            _db.ExecuteCommand(
                "insert into documentsbodys (Id, Session, Shift, Terminal, NumDocCX, SaleZoneAreaObjectId, SerieId, Number, SessionDate, CreationUserId, CreationDate, CloseDate, CloseUserId, " +
                "EntityKeyId, ItemKeyId, ItemGroupId, ItemType, Quantity, RetailPrice, TaxId, TaxValue, TotalIncome, TotalTaxes, Total, TotalNetAmount, TotalTaxAmount, TotalAmount, PaymentType, DocumentTypeId, Guid) " +
                "values (@p_n, 1, 1, 1, 1, 0, 1, @p_n, @p_d, 1, @p_d, @p_d, 1, '0', 'A1', 1, 0, 1, 10, 1, 23, 10, 2.3, @p_t, 10, 2.3, @p_t, 1, 1, UUID());",
                _db.CreateParameter("@p_n", number), _db.CreateParameter("@p_d", date), _db.CreateParameter("@p_t", lineTotal));
        }

        [Fact]
        public void ExportWritesTheJournalOfThePeriodOnceAndMarksItsDocuments()
        {
            IniFile.TerminalConfiguration = new TerminalProvider().Get(1);
            GlobalVars.LoadCurrency();
            GlobalVars.LoadListXConfigDocumentsTypes();
            GlobalVars.LoadListXConfigDocumentsSeries();
            GlobalVars.LoadTaxes();
            GlobalVars.LoadListPaymentTypes();
            GlobalVars.LoadListPaymentModes();
            GlobalVars.LoadListCustomers();
            // A1 is inserted just before LoadListItems, unlike the lists loaded above, so the item
            // exists when that list is loaded.
            _db.ExecuteCommand("insert into items (KeyId, GroupId, Description, BarcodeType, ItemType) values ('A1', 1, 'Artigo', 0, 0);");
            GlobalVars.LoadListItems();
            // Each row maps a key to the account the asserts expect: customer 430000, A1's sales
            // 700001, tax 1's VAT 477023 and tender 570000.
            _db.ExecuteCommand("insert into EntityExportation (type, AccountType, xdkey, exportkey) values " +
                "('ContaPlusAccountsEnum', '', 'GeneralCustomer', '430000'), ('ItemBE', 'SalesAccount', 'A1', '700001'), ('XConfigTaxesBE', 'PayedTaxAccountVAT', '1', '477023'), ('ContaPlusAccountsEnum', '', 'TenderAccount', '570000');");
            // Only 901, dated 10 April, falls inside the exported dates; 902, in May, must be left
            // out.
            InsertDocument(901, new DateTime(2025, 4, 10, 12, 0, 0), 12.3m, 12.3m);
            InsertDocument(902, new DateTime(2025, 5, 10, 12, 0, 0), 12.3m, 12.3m);
            _db.ExecuteCommand("insert into InvoicePaymentDetails (Id, InvoiceNumber, SerieId, DocumentTypeId, CurrencyId, CurrencyRate, PaymentTypeId, Total, PaymentMechanism) values (901, 901, 1, 1, 1, 1, 1, 12.3, 'NU');");
            var manager = new ContaPlusExportationManager();
            try
            {
                manager.ExportAllDocumentsBetween(new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), false);
                // Empty entries are removed, so a separator after the last record adds no empty
                // record.
                var records = File.ReadAllText(manager.FilePath).Split(new[] { "\r\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                // counter(6) date(8) account(12) counterpart(12) debit(16) concept(25) credit(16)
                // the customer, the sales and the tax; then the customer's portfolio and the cash it was paid with
                Assert.Equal(new[] { "430000", "700001", "477023", "430000", "570000" }, records.Select(r => r.Substring(14, 12).Trim()));
                Assert.All(records, r => Assert.Equal("20250410", r.Substring(6, 8)));
                // Offsets follow the widths above: the debit starts at 6+8+12+12=38 and the credit
                // at 38+16+25=79. Amounts use the current culture, so 12.3m is expected as 12.30
                // or 12,30 depending on the machine.
                Assert.Equal(string.Format("{0:0.00}", 12.3m), records[0].Substring(38, 16).Trim());
                Assert.Equal(string.Format("{0:0.00}", 10m), records[1].Substring(79, 16).Trim());
                // The credits of 10 and 2.3 in records 1 and 2 add up to the 12.3 debited to the
                // customer in record 0.
                Assert.Equal(string.Format("{0:0.00}", 2.3m), records[2].Substring(79, 16).Trim());
                Assert.Equal("430000", records[2].Substring(26, 12).Trim());
                Assert.Equal(string.Format("{0:0.00}", 12.3m), records[3].Substring(79, 16).Trim());
                Assert.Equal(string.Format("{0:0.00}", 12.3m), records[4].Substring(38, 16).Trim());
                Assert.EndsWith("2025", records[4]);
                Assert.Equal(1L, Convert.ToInt64(_db.ExecuteScalarCommand("select count(*) from DocumentExportation where Number = 901 and DocumentTypeId = 1 and SeriesId = 1;")));

                // A document already exported is left out of the next run, unless the previous ones are asked for.
                manager.ExportAllDocumentsBetween(new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), false);
                Assert.Equal("", File.ReadAllText(manager.FilePath));
                // With true, the already marked 901 comes back and gives five records again; 902
                // stays out, being outside the dates.
                manager.ExportAllDocumentsBetween(new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), true);
                Assert.Equal(5, File.ReadAllText(manager.FilePath).Split(new[] { "\r\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
            }
            finally
            {
                // The fallback keeps File.Delete from getting null, which it rejects with
                // ArgumentNullException, when FilePath was never set.
                File.Delete(manager.FilePath ?? "Diario.txt");
                // EntityExportation and DocumentExportation are emptied entirely, not only of this
                // test's rows.
                _db.ExecuteCommand("delete from documentsbodys where Number in (901, 902); delete from documentsheaders where Number in (901, 902); delete from EntityExportation; delete from DocumentExportation; delete from items where KeyId = 'A1'; delete from InvoicePaymentDetails where Id = 901;");
            }
        }

        [Fact]
        public void ValidatorReportsADocumentWhoseLinesDoNotAddUpToItsTotal()
        {
            // Using the session date and time puts both documents on the day the validator checks.
            DateTime now = DbUtil.GetSessionDateTime();
            InsertDocument(903, now, 12.3m, 12.3m);
            // 904's header says 15 while its line totals 12.3, so only 904 should be reported.
            InsertDocument(904, now, 15m, 12.3m);
            try
            {
                var validator = new AccountingValidatorBO();
                validator.Validate();
                // If emailBody is renamed, GetField returns null and this line throws
                // NullReferenceException instead of failing an assert.
                string report = (string)typeof(AccountingValidatorBO).GetField("emailBody", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(validator);

                Assert.Contains("DIFERENÇAS ENTRE HEADERS E BODIES", report);
                Assert.Contains("NUMERO DOC: 904", report);
                // This checks the whole report text, so 903 appearing anywhere in it fails the
                // test.
                Assert.DoesNotContain("903", report);
            }
            finally
            {
                _db.ExecuteCommand("delete from documentsbodys where Number in (903, 904); delete from documentsheaders where Number in (903, 904);");
            }
        }
    }
}
