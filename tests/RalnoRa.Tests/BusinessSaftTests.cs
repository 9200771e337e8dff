using System;
using System.Collections.Generic;
using System.IO;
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
    }
}
