using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using RalnoRa.Data;
using RalnoRa.Data.Document;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business.SAFT
{
    /// <summary>
    /// Exports the SAF-T (AO) sales audit file of a period: header, customers, products and tax
    /// table, the sales invoices (with the documents each one references) and the receipts.
    /// </summary>
    public class SaftAOExportationManager
    {
        private const string Namespace = "urn:OECD:StandardAuditFile-Tax:AO_1.01_01";

        /// <summary>The invoice types of the sales invoices section, quoted for the provider's IN lists.</summary>
        private static readonly string[] SalesInvoiceTypes = { "'FT'", "'FR'", "'FS'", "'ND'", "'NC'", "'FG'", "'AC'", "'AR'", "'VD'" };

        private readonly DateTime _startDate;
        private readonly DateTime _endDate;
        private readonly string _directory;
        private readonly string _companyId;
        private readonly DbUniversal _context;

        public SaftAOExportationManager(DateTime startDate, DateTime endDate, string directory, string companyId)
        {
            _startDate = startDate;
            _endDate = endDate;
            _directory = directory;
            _companyId = companyId;
            _context = Db.CurrentDatabase;
        }

        /// <summary>
        /// Writes SAFT_AO_VENDAS_&lt;UTC time&gt;.xml in the export directory, the name
        /// the scheduled export looks for. False when anything fails; the error is logged.
        /// </summary>
        public bool ExportSalesAuditFile()
        {
            try
            {
                string fileName = "SAFT_AO_VENDAS_" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + ".xml";
                string path = Path.Combine(_directory ?? string.Empty, fileName);

                var provider = new SaftDocumentProvider(_context);
                List<DocumentHeaderBE> invoices = provider.GetAODocumentsBetween(_startDate, _endDate, SalesInvoiceTypes) ?? new List<DocumentHeaderBE>();
                List<DocumentBodyBE> lines = provider.GetAOLinesDocumentsBetween(_startDate, _endDate, SalesInvoiceTypes) ?? new List<DocumentBodyBE>();
                Dictionary<string, List<DocumentIdentifier>> references = provider.GetAODocumentsReferencesBetween(_startDate, _endDate, SalesInvoiceTypes)
                                                                          ?? new Dictionary<string, List<DocumentIdentifier>>();
                List<ReceiptHeaderBE> receipts = provider.GetAOPaymentsDocumentsBetween(_startDate, _endDate) ?? new List<ReceiptHeaderBE>();

                var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, NewLineChars = "\r\n" };
                using (XmlWriter xml = XmlWriter.Create(path, settings))
                {
                    var writer = new SaftWriter(xml, Namespace, "AO", false, _context);
                    xml.WriteStartDocument();
                    xml.WriteStartElement("AuditFile", Namespace);

                    writer.WriteHeader("1.01_01", _companyId, "F", _startDate, _endDate, "AOA", "SoftwareValidationNumber",
                        Constant.SoftwareCertificateNumber.ToString());

                    xml.WriteStartElement("MasterFiles", Namespace);
                    writer.WriteCustomers(invoices, receipts);
                    writer.WriteProducts(lines, Enumerable.Empty<ItemBE>());
                    writer.WriteTaxTable(lines);
                    xml.WriteEndElement();

                    xml.WriteStartElement("SourceDocuments", Namespace);
                    writer.WriteSalesInvoices(invoices, lines, references);
                    writer.WritePayments(receipts);
                    xml.WriteEndElement();

                    xml.WriteEndElement();
                    xml.WriteEndDocument();
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// The file exists and is a SAF-T (AO) audit file: its root is the AuditFile of that
        /// namespace, with the company's VAT number in the header, and source documents. With
        /// throwError a file that cannot be read raises the reading error.
        /// </summary>
        public bool ValidateSAFT(string path, bool throwError)
        {
            return SaftWriter.IsAuditFile(path, Namespace, throwError);
        }
    }
}
