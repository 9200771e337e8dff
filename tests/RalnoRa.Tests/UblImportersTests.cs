/*
 * UblImporters.Import is driven end to end and its ImportedDocumentInfo is inspected. The Import
 * helper writes the invoice to a temporary file, makes ChosenFile the FileChooserDispatcher client
 * and resets GlobalVars.GlobalListEntity before each import. Tests vary the shared sample from
 * UBLjallaNorTests by string replacement to remove optional elements or change VAT numbers. They
 * then check the supplier entity, header dates, allowance and lines. The last test boots the
 * program with a command script and checks that a failed import is reported and later commands
 * still run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalnoRa.Business.Document;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Interfaces;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    public class UblImportersTests
    {
        // Stands for the open-file dialog: it answers with the file the test wrote.
        private class ChosenFile : IFileChooserDispatcher
        {
            private readonly string _path;
            public ChosenFile(string path) { _path = path; }
            /// <summary>
            /// Every open request gets the same path, whatever folder or filter is asked for. The
            /// save dialog answers null.
            /// </summary>
            public string ShowOpenFileDialog(string folderPath, string fileName, string extensionFilter) => _path;
            public string ShowSaveFileDialog(string folderPath, string fileName, string extensionFilter) => null;
        }

        /// <summary>
        /// Vat lacks the PT prefix that the invoice carries (PT501234560). The Assert.Same checks
        /// show the importer still returns this very instance.
        /// </summary>
        private static readonly Entity Supplier = new Entity { KeyId = "F1", Name = "Fornecedor Teste Lda", Vat = "501234560" };

        /// <summary>
        /// Each call sets fresh global state and writes the XML to a uniquely named temporary file.
        /// The file is deleted in finally, even when Import throws. With openElsewhereForReading, a
        /// read-only handle that denies writers stays open during Import, and the test passing
        /// shows Import only needs read access. With a null resource, using disposes nothing.
        /// </summary>
        private static ImportedDocumentInfo Import(string xml, bool openElsewhereForReading = false)
        {
            // C1 has the VAT of the invoice's AccountingCustomerParty. The unknown-supplier test
            // shows the importer does not return the customer in the supplier's place.
            GlobalVars.GlobalListEntity = new List<Entity> { new Entity { KeyId = "C1", Vat = "999999990" }, Supplier };
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, xml);
            try
            {
                // The dispatcher client is process-wide static state, and every call replaces it.
                FileChooserDispatcher.SetDispatcherClient(new ChosenFile(path));
                // as a viewer holds it: others may read it, not write it
                using (openElsewhereForReading ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read) : null)
                    return new UblImporters().Import();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void InvoiceImportsIntoPurchaseDocumentOfSupplierFoundByVat()
        {
            Assert.True(new UblImporters().CanBeLoaded(EDocumentType.Purchase));
            // Only purchase documents accept a UBL import.
            Assert.False(new UblImporters().CanBeLoaded(EDocumentType.Sales));

            // Expected mapping: ID becomes DocumentNumber, IssueDate becomes CreationDate, DueDate
            // becomes DueDate, and the allowance becomes HeaderDiscountAmount. For each line,
            // SellersItemIdentification becomes KeyId, Name becomes Description, InvoicedQuantity
            // becomes Quantity and PriceAmount becomes NetPrice.
            var doc = Import(UBLjallaNorTests.InvoiceWithVat("501234560"));

            Assert.Same(Supplier, doc.Entity);
            Assert.Equal("FT 2024/17", doc.DocumentNumber);
            Assert.Equal(new DateTime(2024, 3, 5), doc.CreationDate);
            Assert.Equal(new DateTime(2024, 4, 4), doc.DueDate);
            Assert.Equal(1.50m, doc.HeaderDiscountAmount);
            Assert.Equal(2, doc.Details.Count);
            // Assert.Equal compares the object arrays element by element with Equals, so Quantity
            // and NetPrice must come back as decimal. 2.50m equals 2.5m because decimal equality
            // ignores scale.
            Assert.Equal(new object[] { "PAR-M6", "Parafuso M6", 3m, 2.50m },
                new object[] { doc.Details[0].KeyId, doc.Details[0].Description, doc.Details[0].Quantity, doc.Details[0].NetPrice });
            Assert.Equal(new object[] { "COL-01", "Cola branca", 2.5m, 4.20m },
                new object[] { doc.Details[1].KeyId, doc.Details[1].Description, doc.Details[1].Quantity, doc.Details[1].NetPrice });
        }

        [Fact]
        public void InvoiceWithoutTheOptionalDueDateImportsWithTheDueDateUnset()
        {
            var doc = Import(UBLjallaNorTests.InvoiceWithVat("501234560").Replace("<cbc:DueDate>2024-04-04</cbc:DueDate>", ""));

            // An absent DueDate leaves default(DateTime) rather than failing the import.
            Assert.Equal(default(DateTime), doc.DueDate);
            Assert.Equal(new DateTime(2024, 3, 5), doc.CreationDate);
            Assert.Equal(2, doc.Details.Count);
        }

        [Fact]
        public void ALineWithoutTheOptionalSellersItemIdentificationImportsWithoutAKey()
        {
            var doc = Import(UBLjallaNorTests.InvoiceWithVat("501234560").Replace("<cac:SellersItemIdentification><cbc:ID>COL-01</cbc:ID></cac:SellersItemIdentification>", ""));

            Assert.Equal("PAR-M6", doc.Details[0].KeyId);
            // A line without an item identification still imports, with a null KeyId.
            Assert.Equal(new object[] { null, "Cola branca", 2.5m, 4.20m },
                new object[] { doc.Details[1].KeyId, doc.Details[1].Description, doc.Details[1].Quantity, doc.Details[1].NetPrice });
        }

        [Fact]
        public void AnInvoiceFileThatOthersMayOnlyReadImports()
        {
            Assert.Equal(2, Import(UBLjallaNorTests.InvoiceWithVat("501234560"), true).Details.Count);
        }

        [Fact]
        public void PartyIdentificationFindsSupplierWhenTaxSchemeVatIsUnknown()
        {
            // Only the supplier's CompanyID becomes PT500000000, an unknown VAT. The
            // PartyIdentification ID still reads PT501234560, and that lookup finds the supplier.
            var xml = UBLjallaNorTests.InvoiceWithVat("501234560").Replace("<cbc:CompanyID>PT501234560", "<cbc:CompanyID>PT500000000");

            Assert.Same(Supplier, Import(xml).Entity);
        }

        [Fact]
        public void UnknownSupplierVatGivesDocumentWithoutEntity()
        {
            var doc = Import(UBLjallaNorTests.InvoiceWithVat("500000000"));

            // No entity matches 500000000, and customer C1 is not taken instead; the lines still
            // import.
            Assert.Null(doc.Entity);
            Assert.Equal(2, doc.Details.Count);
        }

        [Fact]
        public void TheStartsImportOfAFileThatIsNotUblSaysWhyAndTheNextCommandRuns()
        {
            string database = "t_ubl_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var path = Path.Combine(Path.GetTempPath(), database + ".xml");
            File.WriteAllText(path, "<Encomenda><Numero>1</Numero></Encomenda>");
            try
            {
                string output;
                // The script runs three commands in order. The first imports a path that does not
                // exist, the second imports the non-UBL file and the third runs status. Boot must
                // return 0 despite both failures.
                Assert.Equal(0, DataBootTests.Boot(database, 1, "import " + path + ".none\nimport " + path + "\nstatus\n", out output));
                Assert.Contains("Import failed: Could not find file", output);
                // This is XmlSerializer's message for an unexpected root element with an empty
                // namespace.
                Assert.Contains("<Encomenda xmlns=''> was not expected", output);
                // Terminal: 1 comes from the status command, which proves that commands after the
                // failed imports still ran.
                Assert.Contains("Terminal: 1", output);
            }
            finally
            {
                File.Delete(path);
                // "if exists" lets cleanup run even when Boot failed before creating the database.
                Db.CurrentDatabase.ExecuteCommand("drop database if exists `" + database + "`;");
            }
        }
    }
}
