using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using RalnoRa.Business.SAFT;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// SAF-T (PT) export to a file (J26) through SaftExportationManager and SaftDocumentProvider on the
    /// program's own schema, made the current database by the widgets' fixture.
    /// </summary>
    [Collection("Widgets")]
    public class BusinessSaftTests
    {
        [Fact]
        public void ExportOfAPeriodWritesAValidAuditFile()
        {
            string directory = Path.Combine(Path.GetTempPath(), "saft_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var manager = new SaftExportationManager(false, SaftPTVersion.Version_1_04, false, null,
                    new DateTime(2026, 1, 1), new DateTime(2026, 1, 31), directory, "999999990");
                var messages = new List<string>();

                Assert.True(manager.Export("0000", "saft.xml", messages, false), string.Join("\n", messages));
                Assert.Empty(messages);
                Assert.True(manager.ValidateSAFT("saft.xml"));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void ValidationListsAHeaderWithoutLines()
        {
            var db = RalnoRa.Data.Db.CurrentDatabase;
            string guid = Guid.NewGuid().ToString();
            db.ExecuteCommand(
                "insert into documentsheaders (Terminal, NumDocCx, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, OsDate, CreationDate, CreationUserId, " +
                "EntityKeyId, CurrencyId, CurrencyRate, PaymentType, DocumentTypeId, Guid, CashierFlow, Total, TotalNetAmount, TotalTaxAmount, NumberPersons, HasTaxIncludedPrices, DocumentKeyId) " +
                "values (1, 1, 1, 1, 0, 1, 77, '2025-06-10', '2025-06-10', 1, '0', 1, 1, 1, 1, @p_guid, 1, 12.3, 10, 2.3, 0, 1, 'FT');", db.CreateParameter("@p_guid", guid));
            try
            {
                var errors = new SaftValidationManager(db, new DateTime(2025, 6, 1), new DateTime(2025, 6, 30)).RunAllValidations();
                var clean = new SaftValidationManager(db, new DateTime(2025, 7, 1), new DateTime(2025, 7, 31)).RunAllValidations();

                Assert.Contains("FT 1/77", errors.Rows.Cast<DataRow>().Select(r => r["DocumentIdentifier"].ToString()));
                Assert.Equal(0, clean.Rows.Count);
            }
            finally
            {
                db.ExecuteCommand("delete from documentsheaders where Guid = @p_guid;", db.CreateParameter("@p_guid", guid));
            }
        }
    }
}
