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
    /// Exports the SAF-T (PT) audit file of a period for the documents of one program's
    /// certification number: header, customers, products and tax table, sales invoices and,
    /// unless only invoices are asked for, transport documents, working documents and receipts.
    /// </summary>
    public class SaftExportationManager
    {
        private const string Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01";

        private readonly bool _isSimplified;
        private readonly SaftPTVersion _version;
        private readonly bool _onlySalesInvoices;
        private readonly List<string> _certificationNumbers;
        private readonly DateTime _startDate;
        private readonly DateTime _endDate;
        private readonly string _directory;
        private readonly string _companyId;
        private readonly DbUniversal _context;

        /// <summary>
        /// certificationNumbers, when given, replaces the certification number Export is called
        /// with.
        /// </summary>
        public SaftExportationManager(bool isSimplified, SaftPTVersion version, bool onlySalesInvoices, List<string> certificationNumbers,
            DateTime startDate, DateTime endDate, string directory, string companyId)
        {
            _isSimplified = isSimplified;
            _version = version;
            _onlySalesInvoices = onlySalesInvoices;
            _certificationNumbers = certificationNumbers;
            _startDate = startDate;
            _endDate = endDate;
            _directory = directory;
            _companyId = companyId;
            _context = Db.CurrentDatabase;
        }

        /// <summary>
        /// Writes the file for the documents certified under optionCode to path (a bare file name
        /// goes into the export directory). Errors are added to messages; the result says whether
        /// the file was written. Documents settled by bank collection have no receipt of their
        /// own to export, so includeBankReceipts adds nothing to the receipts.
        /// </summary>
        public bool Export(string optionCode, string path, List<string> messages, bool includeBankReceipts)
        {
            try
            {
                List<string> certificationNumbers = _certificationNumbers != null && _certificationNumbers.Count > 0
                    ? _certificationNumbers
                    : new List<string> { optionCode };
                if (!Path.IsPathRooted(path) && !string.IsNullOrEmpty(_directory))
                    path = Path.Combine(_directory, path);

                var provider = new SaftDocumentProvider(_context);
                List<DocumentHeaderBE> invoices = provider.GetAllDocumentHeaderBetween(_startDate, _endDate, certificationNumbers) ?? new List<DocumentHeaderBE>();
                List<DocumentBodyBE> invoiceLines = provider.GetSalesInvoicesBodies(_startDate, _endDate, certificationNumbers) ?? new List<DocumentBodyBE>();

                var movements = new List<DocumentHeaderBE>();
                var movementLines = new List<DocumentBodyBE>();
                var workingDocuments = new List<DocumentHeaderBE>();
                var workingLines = new List<DocumentBodyBE>();
                var receipts = new List<ReceiptHeaderBE>();
                if (!_onlySalesInvoices)
                {
                    movements = provider.GetMovementOfGoods(_startDate, _endDate, certificationNumbers, _version) ?? movements;
                    movementLines = provider.GetMovementOfGoodsBodys(_startDate, _endDate, certificationNumbers) ?? movementLines;
                    workingDocuments = provider.GetAllWorkingDocuments(_startDate, _endDate, certificationNumbers, _version) ?? workingDocuments;
                    workingLines = provider.GetAllWorkingDocumentsBodys(_startDate, _endDate, certificationNumbers, _version) ?? workingLines;
                    receipts = provider.GetAllPaymentsDocuments(_startDate, _endDate, _isSimplified, certificationNumbers) ?? receipts;
                }

                var allLines = invoiceLines.Concat(movementLines).Concat(workingLines).ToList();
                List<ItemBE> items = provider.GetAllItemsSaft(_startDate, _endDate, optionCode, _version, certificationNumbers) ?? new List<ItemBE>();

                var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, NewLineChars = "\r\n" };
                using (XmlWriter xml = XmlWriter.Create(path, settings))
                {
                    var writer = new SaftWriter(xml, Namespace, "PT", true, _context);
                    xml.WriteStartDocument();
                    xml.WriteStartElement("AuditFile", Namespace);

                    writer.WriteHeader("1.04_01", _companyId, "F", _startDate, _endDate, "EUR", "SoftwareCertificateNumber", optionCode);

                    xml.WriteStartElement("MasterFiles", Namespace);
                    writer.WriteCustomers(invoices.Concat(movements).Concat(workingDocuments), receipts);
                    writer.WriteProducts(allLines, items);
                    writer.WriteTaxTable(allLines);
                    xml.WriteEndElement();

                    xml.WriteStartElement("SourceDocuments", Namespace);
                    writer.WriteSalesInvoices(invoices, invoiceLines, null);
                    if (!_onlySalesInvoices)
                    {
                        writer.WriteMovementOfGoods(movements, movementLines);
                        writer.WriteWorkingDocuments(workingDocuments, workingLines);
                        writer.WritePayments(receipts);
                    }
                    xml.WriteEndElement();

                    xml.WriteEndElement();
                    xml.WriteEndDocument();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                if (messages != null)
                    messages.Add(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The file exists and is a SAF-T (PT) 1.04 audit file: its root is the AuditFile of that
        /// namespace, with the company's VAT number in the header, and source documents.
        /// </summary>
        public bool ValidateSAFT(string path)
        {
            if (!Path.IsPathRooted(path) && !string.IsNullOrEmpty(_directory))
                path = Path.Combine(_directory, path);
            return SaftWriter.IsAuditFile(path, Namespace, false);
        }
    }
}
