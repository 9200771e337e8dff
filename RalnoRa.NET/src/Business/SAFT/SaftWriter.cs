/*
 * Turns the program's sales documents, their lines and receipts into the XML elements of a SAF-T
 * audit file, writing through a caller-supplied XmlWriter with every element in one namespace.
 * Small static formatters fix how amounts, quantities, dates, document numbers, ATCUD values and
 * customer ids are written, and a text helper trims values, puts a fallback in place of blank ones
 * and cuts them to a maximum length. The master-file writers list each customer, product and tax
 * rate once, keyed by sets of what was already written. The source-document writers group the
 * lines by document type, series and number, then write each document's status, hash and lines,
 * and compute the section totals before the documents they cover. Exemption reasons are read from
 * the database once, when the writer is built, and are looked up for each zero-rate line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business.SAFT
{
    /// <summary>
    /// Writes the parts of a SAF-T audit file (the Portuguese and the Angolan files share their
    /// layout) from the documents, lines and receipts the SAF-T provider reads. Amounts are
    /// written with two decimals, quantities and prices with up to six, dates as yyyy-MM-dd and
    /// date-times as yyyy-MM-ddTHH:mm:ss. A document whose customer has no VAT number goes to the
    /// final consumer (999999990).
    /// </summary>
    internal class SaftWriter
    {
        /// <summary>
        /// Written both as the CustomerID and as the CustomerTaxID of the shared final-consumer
        /// entry, and returned by CustomerId for any blank VAT number.
        /// </summary>
        public const string FinalConsumerId = "999999990";
        private const string Unknown = "Desconhecido";

        /// <summary>
        /// Owned by the caller. XmlWriter emits elements in call order, so the order of calls in
        /// each method is the element order in the file.
        /// </summary>
        private readonly XmlWriter _writer;
        private readonly string _namespace;
        private readonly string _taxCountryRegion;
        /// <summary>
        /// Keyed case-insensitively by exemption code. It is filled once in the constructor and
        /// only read afterwards.
        /// </summary>
        private readonly Dictionary<string, string> _exemptionReasons;
        private readonly bool _withAtcud;

        /// <summary>
        /// withAtcud: the documents carry their ATCUD (the Portuguese file; the Angolan one has
        /// none).
        /// </summary>
        public SaftWriter(XmlWriter writer, string xmlNamespace, string taxCountryRegion, bool withAtcud, DbUniversal context)
        {
            _writer = writer;
            _withAtcud = withAtcud;
            _namespace = xmlNamespace;
            _taxCountryRegion = taxCountryRegion;
            // The reasons are read here, so a writer built before the exemption table changes
            // keeps the values it read at construction.
            _exemptionReasons = ReadExemptionReasons(context);
        }

        #region Values

        private static Dictionary<string, string> ReadExemptionReasons(DbUniversal context)
        {
            // Case-insensitive keys make a code such as "m07" in the table match "M07" from the
            // tax configuration.
            var reasons = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                DataTable table = context.GetDataTable("SELECT KeyId, Description FROM XConfigTaxesExemptions;");
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Rows with a null KeyId are skipped. On a duplicate key the first row
                        // read wins, and a null description is stored as an empty string, which
                        // WriteLines treats as missing.
                        if (!row.IsNull("KeyId") && !reasons.ContainsKey(row["KeyId"].ToString()))
                            reasons.Add(row["KeyId"].ToString(), row.IsNull("Description") ? string.Empty : row["Description"].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed read is only logged, so the writer is still built with an empty or
                // partial map and zero-rate lines fall back to their own tax description.
                Log.Write(ex);
            }
            return reasons;
        }

        public static string Amount(decimal value)
        {
            // Rounds half away from zero before formatting, so 2.345 becomes "2.35" and -2.345
            // becomes "-2.35". The invariant culture keeps the point as decimal separator whatever
            // the machine's locale.
            return Math.Round(value, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static string Number(decimal value)
        {
            // Rounds to six places and drops trailing zeros: 1.50 gives "1.5", 23.000 gives "23"
            // and 0.1234567 gives "0.123457".
            return Math.Round(value, 6, MidpointRounding.AwayFromZero).ToString("0.######", CultureInfo.InvariantCulture);
        }

        public static string Date(DateTime value)
        {
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string DateTimeValue(DateTime value)
        {
            // The time has no fraction and no offset, and HH is the 24-hour clock, so 3 pm is
            // written as 15.
            return value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static string Text(string value, int maxLength, string fallback = Unknown)
        {
            // Blank or whitespace input becomes the fallback, and other input is trimmed; the
            // fallback itself is also cut to the maximum below.
            value = string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
            // Truncation counts UTF-16 characters, so Text("  abcdef ", 4) returns "abcd".
            return value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        /// <summary>The document number as the tax authority knows it: "KEY serie/number".</summary>
        public static string DocumentNumber(DocumentHeaderBE header)
        {
            // For key "FT", series 1 and number 23 the result is "FT 1/23". This string is also
            // the key callers use in the references dictionary of WriteSalesInvoices.
            return header.DocumentKeyId + " " + header.SerieId + "/" + header.Number;
        }

        /// <summary>The series validation code and the number, or "0" when the series has no code.</summary>
        public static string Atcud(string seriesCode, int number)
        {
            // Series code "ABCD1234" and number 5 give "ABCD1234-5"; a blank code gives "0"
            // whatever the number.
            return string.IsNullOrWhiteSpace(seriesCode) ? "0" : seriesCode.Trim() + "-" + number;
        }

        public static string CustomerId(string entityKeyId, string vat)
        {
            // A blank VAT number, or one equal to the final-consumer id after trimming, sends the
            // document to the shared final-consumer entry.
            if (string.IsNullOrWhiteSpace(vat) || vat.Trim() == FinalConsumerId)
                return FinalConsumerId;
            // Otherwise the entity key is preferred and the VAT number is used only when the key
            // is blank. CustomerId("C1", "123") gives "C1", and CustomerId("", " 123 ") gives
            // "123".
            return string.IsNullOrWhiteSpace(entityKeyId) ? vat.Trim() : entityKeyId.Trim();
        }

        private void Element(string name, string value)
        {
            // A null value becomes an empty element rather than a missing one, so every called
            // element is present in the output.
            _writer.WriteElementString(name, _namespace, value ?? string.Empty);
        }

        private void Start(string name)
        {
            // Every Start must be matched by an End. One missing End would nest all following
            // elements inside the open one.
            _writer.WriteStartElement(name, _namespace);
        }

        private void End()
        {
            // Closes whichever element was opened last, so the Start and End calls must mirror
            // each other in each method.
            _writer.WriteEndElement();
        }

        /// <summary>
        /// True when the file is an audit file of the given namespace with a header naming the
        /// company's VAT number and a source documents part.
        /// </summary>
        public static bool IsAuditFile(string path, string xmlNamespace, bool throwError)
        {
            try
            {
                if (!System.IO.File.Exists(path))
                    return false;

                // The resolver is set to null so that loading does not fetch external entities or
                // DTDs named in the file.
                var document = new XmlDocument { XmlResolver = null };
                document.Load(path);
                var names = new XmlNamespaceManager(document.NameTable);
                names.AddNamespace("s", xmlNamespace);

                XmlElement root = document.DocumentElement;
                // All checks must hold: the root is AuditFile in the expected namespace,
                // Header/TaxRegistrationNumber has non-blank text, and SourceDocuments exists. A
                // file in another namespace returns false even with the same layout.
                return root != null && root.LocalName == "AuditFile" && root.NamespaceURI == xmlNamespace
                       && !string.IsNullOrWhiteSpace(root.SelectSingleNode("s:Header/s:TaxRegistrationNumber", names)?.InnerText)
                       && root.SelectSingleNode("s:SourceDocuments", names) != null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // The rethrow keeps the original stack trace; the log entry is written in either
                // case.
                if (throwError)
                    throw;
                return false;
            }
        }

        #endregion

        #region Header

        public void WriteHeader(string auditFileVersion, string companyId, string taxAccountingBasis, DateTime startDate, DateTime endDate,
            string currencyCode, string softwareNumberElement, string softwareNumber)
        {
            Start("Header");
            Element("AuditFileVersion", auditFileVersion);
            // The company id falls back to the licence's VAT number when the caller passes a blank
            // one, and it is cut to 50 characters.
            Element("CompanyID", Text(string.IsNullOrWhiteSpace(companyId) ? XDLicence.ClientVat : companyId, 50));
            // With no licence VAT number this is written as "0", not as the unknown text the other
            // fields use.
            Element("TaxRegistrationNumber", Text(XDLicence.ClientVat, 30, "0"));
            Element("TaxAccountingBasis", taxAccountingBasis);
            Element("CompanyName", Text(XDLicence.ClientFiscalName, 100));
            if (!string.IsNullOrWhiteSpace(XDLicence.ClientComercialName))
                Element("BusinessName", Text(XDLicence.ClientComercialName, 60));
            Start("CompanyAddress");
            Element("AddressDetail", Text(XDLicence.ClientAddress, 210));
            Element("City", Text(XDLicence.ClientCity, 50));
            Element("PostalCode", Text(XDLicence.ClientPostalCode, 20));
            Element("Country", _taxCountryRegion);
            End();
            // The fiscal year comes from the start date only, so a period that spans a new year is
            // still labelled with its first year.
            Element("FiscalYear", startDate.Year.ToString(CultureInfo.InvariantCulture));
            Element("StartDate", Date(startDate));
            Element("EndDate", Date(endDate));
            Element("CurrencyCode", currencyCode);
            // The creation date is the machine's current local date at write time, not a date of
            // the period.
            Element("DateCreated", Date(DateTime.Now));
            Element("TaxEntity", "Global");
            // The producer's VAT number is not known to the program.
            Element("ProductCompanyTaxID", "0");
            // The element name comes from the caller, so the same header serves files whose
            // schemas name the software certificate element differently.
            Element(softwareNumberElement, softwareNumber);
            // Uses the brand's legal company name when a brand is set, and a fixed name otherwise;
            // the joined string is capped at 255 characters.
            Element("ProductID", Text(Constant.ApplicationName + "/" + (Branding.CurrentBrand != null ? Branding.CurrentBrand.FullLegalCompanyName : "RalnoRa Lda."), 255));
            Element("ProductVersion", Constant.ApplicationVersion);
            End();
        }

        #endregion

        #region Master files

        public void WriteCustomers(IEnumerable<DocumentHeaderBE> headers, IEnumerable<ReceiptHeaderBE> receipts)
        {
            // Shared across both loops, so a customer seen on a document is not repeated for a
            // receipt. Ids compare case-insensitively, and the first record seen supplies the
            // written details.
            var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Document headers are written first, so their address and country data win over a
            // receipt for the same customer id.
            foreach (var header in headers)
                WriteCustomer(written, header.EntityKeyId, header.EntityVat, header.EntityDescription, header.EntityAddress, header.EntityCity,
                    header.EntityPostalCode, header.EntityCountry);

            // Receipts carry no country, so these entries get the tax country region through
            // Text's fallback.
            foreach (var receipt in receipts)
                WriteCustomer(written, receipt.EntityKeyId, receipt.EntityVat, receipt.EntityDescription, receipt.EntityAddress, receipt.EntityCity,
                    receipt.EntityPostalCode, null);

            // Writes the final-consumer entry even when no document uses it.
            if (!written.Contains(FinalConsumerId))
                WriteCustomer(written, null, null, null, null, null, null, null);
        }

        private void WriteCustomer(HashSet<string> written, string keyId, string vat, string name, string address, string city, string postalCode,
            string country)
        {
            string customerId = CustomerId(keyId, vat);
            // The HashSet.Add result both checks and records the id, so a second call for the same
            // id returns before writing anything.
            if (!written.Add(customerId))
                return;

            // The final-consumer entry ignores the passed name and address and writes fixed values
            // instead, so any document mapped to it shares one entry.
            bool finalConsumer = customerId == FinalConsumerId;
            Start("Customer");
            Element("CustomerID", customerId);
            Element("AccountID", Unknown);
            Element("CustomerTaxID", finalConsumer ? FinalConsumerId : Text(vat, 30));
            Element("CompanyName", finalConsumer ? "Consumidor final" : Text(name, 100));
            Start("BillingAddress");
            Element("AddressDetail", finalConsumer ? Unknown : Text(address, 210));
            Element("City", finalConsumer ? Unknown : Text(city, 50));
            Element("PostalCode", finalConsumer ? Unknown : Text(postalCode, 20));
            // A blank country falls back to the file's tax region, and any value is cut to 12
            // characters.
            Element("Country", finalConsumer ? Unknown : Text(country, 12, _taxCountryRegion));
            End();
            Element("SelfBillingIndicator", "0");
            End();
        }

        /// <summary>
        /// One product per item code on the lines; type and number code come from the items read
        /// for the period when they are there.
        /// </summary>
        public void WriteProducts(IEnumerable<DocumentBodyBE> lines, IEnumerable<ItemBE> items)
        {
            var itemsByKey = new Dictionary<string, ItemBE>(StringComparer.OrdinalIgnoreCase);
            // Null items and items with an empty key are ignored; for duplicate keys the first
            // item read is kept.
            foreach (var item in items.Where(x => x != null && !string.IsNullOrEmpty(x.KeyId)))
            {
                if (!itemsByKey.ContainsKey(item.KeyId))
                    itemsByKey.Add(item.KeyId, item);
            }

            var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Lines without an item code produce no product, and each code is written once, on its
            // first line; later lines for the same code add nothing.
            foreach (var line in lines.Where(x => !string.IsNullOrEmpty(x.ItemKeyId)))
            {
                if (!written.Add(line.ItemKeyId))
                    continue;

                ItemBE item;
                itemsByKey.TryGetValue(line.ItemKeyId, out item);
                // The item's type wins over the type stored on the line, since the item list is
                // the current master data for the code.
                int itemType = item != null ? item.ItemType : line.ItemType;

                Start("Product");
                Element("ProductType", ProductType(itemType));
                Element("ProductCode", Text(line.ItemKeyId, 60));
                // Falls back from the item description to the line's description, and then to the
                // unknown text when both are blank.
                Element("ProductDescription", Text(item != null && !string.IsNullOrWhiteSpace(item.Description) ? item.Description : LineDescription(line), 200));
                // Without a barcode the item code itself is written as the number code.
                Element("ProductNumberCode", Text(item != null && !string.IsNullOrWhiteSpace(item.Barcode) ? item.Barcode : line.ItemKeyId, 60));
                End();
            }
        }

        /// <summary>S for services and times, O for shipping costs, I for eco taxes, P for the rest.</summary>
        private static string ProductType(int itemType)
        {
            // Advance items are also written as services, and any value not listed here, including
            // an undefined number, becomes a product.
            switch ((ItemType)itemType)
            {
                case ItemType.Service:
                case ItemType.Time:
                case ItemType.Advance:
                    return "S";
                case ItemType.ShipmentCosts:
                    return "O";
                case ItemType.EcoTax:
                    return "I";
                default:
                    return "P";
            }
        }

        public void WriteTaxTable(IEnumerable<DocumentBodyBE> lines)
        {
            Start("TaxTable");
            var written = new HashSet<string>();
            foreach (var line in lines)
            {
                // A blank tax type becomes "IVA", and a longer type is cut to three characters,
                // the same way WriteLines writes it.
                string taxType = Text(line.TaxType, 3, "IVA");
                string taxCode = TaxCode(line);
                // Entries are unique by type, code and rate. Since Number normalises the rate, 23
                // and 23.00 both give the key "IVA|NOR|23".
                string key = taxType + "|" + taxCode + "|" + Number(line.TaxValue);
                if (!written.Add(key))
                    continue;

                Start("TaxTableEntry");
                Element("TaxType", taxType);
                Element("TaxCountryRegion", _taxCountryRegion);
                Element("TaxCode", taxCode);
                // The description comes from the first line seen for that key; when it is blank,
                // the tax code is written as the description.
                Element("Description", Text(line.TaxDocDescriptionHolder, 255, taxCode));
                Element("TaxPercentage", Number(line.TaxValue));
                End();
            }
            End();
        }

        private static string TaxCode(DocumentBodyBE line)
        {
            // An explicit code on the line always wins and is only trimmed.
            if (!string.IsNullOrWhiteSpace(line.TaxCode))
                return line.TaxCode.Trim();
            // Without a code, the rate decides: a zero rate gives "ISE" and any other rate gives
            // "NOR".
            return line.TaxValue == 0 ? "ISE" : "NOR";
        }

        #endregion

        #region Lines

        private static string LineDescription(DocumentBodyBE line)
        {
            // The product description typed on the line wins over the item's own description.
            return !string.IsNullOrWhiteSpace(line.ProductDescription) ? line.ProductDescription : line.ItemDescription;
        }

        /// <summary>
        /// The lines of one document, numbered from 1, with the side (debit or credit) its type
        /// gives them, and the document's totals.
        /// </summary>
        private void WriteLines(List<DocumentBodyBE> lines, bool debit, bool withTaxPointDate, bool correction,
            List<string> references, string referenceReason)
        {
            // Totals are kept separately for each call, so each document gets totals from its own
            // lines only.
            decimal taxPayable = 0, netTotal = 0, grossTotal = 0;
            int lineNumber = 0;

            foreach (var line in lines)
            {
                lineNumber++;
                // Signs are dropped, so the side is set only by the debit flag. A line with net
                // -10 and tax -2.30 adds 10, 2.30 and 12.30 to the totals.
                decimal net = Math.Abs(line.TotalNetAmount);
                decimal tax = Math.Abs(line.TotalTaxAmount);

                Start("Line");
                Element("LineNumber", lineNumber.ToString(CultureInfo.InvariantCulture));
                // The documents a line comes from are its order references, except on a
                // correcting document (a credit note), where they are the documents it corrects.
                if (!correction && line.OrderReferences != null)
                {
                    // Order references with an empty originating number are skipped, and each
                    // remaining one is written as its own element.
                    foreach (var order in line.OrderReferences.Where(x => !string.IsNullOrEmpty(x.OriginatingON)))
                    {
                        Start("OrderReferences");
                        Element("OriginatingON", Text(order.OriginatingON, 60));
                        // MinValue marks an unknown order date, so the element is left out instead
                        // of being written as year 1.
                        if (order.OrderDate != DateTime.MinValue)
                            Element("OrderDate", Date(order.OrderDate));
                        End();
                    }
                }
                Element("ProductCode", Text(line.ItemKeyId, 60));
                Element("ProductDescription", Text(LineDescription(line), 200));
                Element("Quantity", Number(Math.Abs(line.Quantity)));
                Element("UnitOfMeasure", Text(line.UnitOfMeasure, 20, "UNI"));
                Element("UnitPrice", Number(Math.Abs(line.NetPrice)));
                if (withTaxPointDate)
                    Element("TaxPointDate", Date(line.TaxPointDate == DateTime.MinValue ? line.CreationDate : line.TaxPointDate));
                // The list is rebuilt for each line: its own correction references come first,
                // then the document-level references that are not already in it.
                var corrected = new List<string>();
                if (correction && line.OrderReferences != null)
                    corrected.AddRange(line.OrderReferences.Where(x => !string.IsNullOrEmpty(x.OriginatingON)).Select(x => x.OriginatingON));
                // The document-level references are repeated on every line of the document.
                if (references != null)
                    corrected.AddRange(references.Where(x => !corrected.Contains(x)));
                if (corrected.Count > 0)
                {
                    foreach (var reference in corrected)
                    {
                        Start("References");
                        Element("Reference", Text(reference, 60));
                        Element("Reason", Text(referenceReason, 50, "Retificação"));
                        End();
                    }
                }
                Element("Description", Text(LineDescription(line), 200));
                // The element name carries the side. Credit notes pass debit=true and all other
                // documents write credit amounts.
                Element(debit ? "DebitAmount" : "CreditAmount", Amount(net));
                Start("Tax");
                Element("TaxType", Text(line.TaxType, 3, "IVA"));
                Element("TaxCountryRegion", _taxCountryRegion);
                Element("TaxCode", TaxCode(line));
                Element("TaxPercentage", Number(line.TaxValue));
                End();
                // Exemption elements are written only for zero-rate lines; any other rate writes
                // neither of them.
                if (line.TaxValue == 0)
                {
                    string code = ExemptionCode(line);
                    string reason;
                    // The reason looked up by code is used only when it is non-blank; otherwise
                    // the line's tax description is used.
                    if (!_exemptionReasons.TryGetValue(code, out reason) || string.IsNullOrWhiteSpace(reason))
                        reason = line.TaxDocDescriptionHolder;
                    // When both the table reason and the line description are blank, the exemption
                    // code itself becomes the reason.
                    Element("TaxExemptionReason", Text(reason, 60, code));
                    Element("TaxExemptionCode", code);
                }
                End();

                taxPayable += tax;
                netTotal += net;
                // The gross total is summed from the absolute net and tax of each line, not
                // computed from the rounded totals, so it can differ by a cent from NetTotal plus
                // TaxPayable as written.
                grossTotal += net + tax;
            }

            Start("DocumentTotals");
            Element("TaxPayable", Amount(taxPayable));
            Element("NetTotal", Amount(netTotal));
            Element("GrossTotal", Amount(grossTotal));
            End();
        }

        private static string ExemptionCode(DocumentBodyBE line)
        {
            // Searches the global tax list by the line's tax id, and returns the fallback code
            // when the list is null or has no such tax.
            XConfigTaxesBE tax = GlobalVars.GlobalListTaxes != null ? GlobalVars.GlobalListTaxes.FirstOrDefault(x => x.Id == line.TaxId) : null;
            // A configured exemption key is trimmed; a missing or blank one gives the fixed code
            // "M99".
            return tax != null && !string.IsNullOrWhiteSpace(tax.ExemptionKeyId) ? tax.ExemptionKeyId.Trim() : "M99";
        }

        /// <summary>Lines by their document's type, series and number (the readers leave the guids out).</summary>
        private static Dictionary<Tuple<int, int, int>, List<DocumentBodyBE>> LinesByDocument(IEnumerable<DocumentBodyBE> lines)
        {
            // Tuple equality is by value, so lines from the same type, series and number fall into
            // one group. GroupBy yields each key once, so ToDictionary cannot meet a duplicate.
            return lines.GroupBy(x => Key(x.DocumentTypeId, x.SerieId, x.Number)).ToDictionary(x => x.Key, x => x.ToList());
        }

        private static Tuple<int, int, int> Key(int documentTypeId, int serieId, int number)
        {
            return new Tuple<int, int, int>(documentTypeId, serieId, number);
        }

        private static Tuple<int, int, int> Key(DocumentHeaderBE header)
        {
            return Key(header.DocumentTypeId, header.SerieId, header.Number);
        }

        /// <summary>
        /// The type is compared exactly, so any other value, including null or a lower-case "nc",
        /// counts as credit.
        /// </summary>
        private static bool IsDebitDocument(string invoiceType)
        {
            // Credit notes and returns move the customer's account the other way.
            return invoiceType == "NC";
        }

        private static string Status(DocumentHeaderBE header)
        {
            // The deleted flag overrides any stored status, so a deleted document is always
            // cancelled.
            if (header.Deleted)
                return "A";
            // An empty status is treated as normal, and a stored status is only trimmed.
            return string.IsNullOrWhiteSpace(header.InvoiceStatus) ? "N" : header.InvoiceStatus.Trim();
        }

        private void WriteDocumentStatus(string statusElement, string statusDateElement, DocumentHeaderBE header, string reasonElement = "Reason")
        {
            string status = Status(header);
            Start("DocumentStatus");
            Element(statusElement, status);
            // The close date is used only for a status other than normal and only when it is set;
            // otherwise the creation date is written.
            Element(statusDateElement, DateTimeValue(header.CloseDate != DateTime.MinValue && status != "N" ? header.CloseDate : header.CreationDate));
            if (status == "A" && !string.IsNullOrWhiteSpace(header.StatusReason))
                Element(reasonElement, Text(header.StatusReason, 50));
            Element("SourceID", header.CreationUserId.ToString(CultureInfo.InvariantCulture));
            // A blank billing source is written as "P".
            Element("SourceBilling", string.IsNullOrWhiteSpace(header.SourceBilling) ? "P" : header.SourceBilling);
            End();
        }

        private void WriteHash(DocumentHeaderBE header)
        {
            // A missing signature is written as "0", and so is a signature version that is zero or
            // negative.
            Element("Hash", string.IsNullOrWhiteSpace(header.SignatureHashPT) ? "0" : header.SignatureHashPT);
            Element("HashControl", header.SignatureVersionPT > 0 ? header.SignatureVersionPT.ToString(CultureInfo.InvariantCulture) : "0");
        }

        #endregion

        #region Source documents

        /// <summary>
        /// The sales invoices, with the references of each document (credit notes to the invoices
        /// they correct) by document number. Cancelled documents are listed but left out of the
        /// totals.
        /// </summary>
        public void WriteSalesInvoices(List<DocumentHeaderBE> headers, List<DocumentBodyBE> lines,
            Dictionary<string, List<DocumentIdentifier>> references)
        {
            // Lines are grouped once here, and both the totals and the per-document loop reuse the
            // same map.
            var linesByDocument = LinesByDocument(lines);
            // Headers without any lines are dropped, so they appear neither in the count nor in
            // the totals.
            var invoices = headers.Where(x => linesByDocument.ContainsKey(Key(x))).ToList();
            // The totals are summed from unrounded absolute net amounts, and only the sums are
            // rounded when written.
            decimal totalDebit = 0, totalCredit = 0;

            Start("SalesInvoices");
            Element("NumberOfEntries", invoices.Count.ToString(CultureInfo.InvariantCulture));

            // The totals come before the documents but depend on them, so they are summed first.
            foreach (var header in invoices.Where(x => Status(x) != "A"))
            {
                // Only net amounts count toward the section totals; taxes are left out here.
                decimal net = linesByDocument[Key(header)].Sum(x => Math.Abs(x.TotalNetAmount));
                if (IsDebitDocument(header.InvoiceType))
                    totalDebit += net;
                else
                    totalCredit += net;
            }
            Element("TotalDebit", Amount(totalDebit));
            Element("TotalCredit", Amount(totalCredit));

            foreach (var header in invoices)
            {
                // The reference lookup below uses this exact string as its key, so the caller's
                // dictionary must be keyed the same way.
                string number = DocumentNumber(header);
                Start("Invoice");
                Element("InvoiceNo", number);
                if (_withAtcud)
                    Element("ATCUD", string.IsNullOrWhiteSpace(header.ATCUD) ? Atcud(header.DocumentSeriesId, header.Number) : header.ATCUD);
                WriteDocumentStatus("InvoiceStatus", "InvoiceStatusDate", header);
                WriteHash(header);
                // The period is the month number without a leading zero, for example "3" for
                // March.
                Element("Period", header.CreationDate.Month.ToString(CultureInfo.InvariantCulture));
                Element("InvoiceDate", Date(header.CreationDate));
                Element("InvoiceType", header.InvoiceType);
                Start("SpecialRegimes");
                Element("SelfBillingIndicator", "0");
                // Any positive cash regime value marks the document as under the cash VAT scheme.
                Element("CashVATSchemeIndicator", header.CashRegime > 0 ? "1" : "0");
                Element("ThirdPartiesBillingIndicator", "0");
                End();
                Element("SourceID", header.CreationUserId.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrWhiteSpace(header.EACCode))
                    Element("EACCode", header.EACCode);
                Element("SystemEntryDate", DateTimeValue(header.CreationDate));
                Element("CustomerID", CustomerId(header.EntityKeyId, header.EntityVat));

                List<DocumentIdentifier> documentReferences;
                List<string> referenced = null;
                // A document missing from the dictionary, or a null dictionary, leaves its lines
                // without document-level references.
                if (references != null && references.TryGetValue(number, out documentReferences))
                    referenced = documentReferences.Select(x => x.ToString()).ToList();

                // The same flag sets both the debit side and the correction mode, so only credit
                // notes list the documents they correct as references instead of order references.
                WriteLines(linesByDocument[Key(header)], IsDebitDocument(header.InvoiceType), true, IsDebitDocument(header.InvoiceType), referenced,
                    header.EmissionReason);
                End();
            }
            End();
        }

        /// <summary>The working documents (orders, quotations, table consultations ...).</summary>
        public void WriteWorkingDocuments(List<DocumentHeaderBE> headers, List<DocumentBodyBE> lines)
        {
            var linesByDocument = LinesByDocument(lines);
            var documents = headers.Where(x => linesByDocument.ContainsKey(Key(x))).ToList();

            Start("WorkingDocuments");
            Element("NumberOfEntries", documents.Count.ToString(CultureInfo.InvariantCulture));
            Element("TotalDebit", Amount(0));
            // Working documents are all written on the credit side, so TotalDebit is fixed at zero
            // and TotalCredit sums the nets of the documents that are not cancelled.
            Element("TotalCredit", Amount(documents.Where(x => Status(x) != "A").Sum(x => linesByDocument[Key(x)].Sum(l => Math.Abs(l.TotalNetAmount)))));

            foreach (var header in documents)
            {
                Start("WorkDocument");
                Element("DocumentNumber", DocumentNumber(header));
                if (_withAtcud)
                    Element("ATCUD", string.IsNullOrWhiteSpace(header.ATCUD) ? Atcud(header.DocumentSeriesId, header.Number) : header.ATCUD);
                WriteDocumentStatus("WorkStatus", "WorkStatusDate", header);
                WriteHash(header);
                Element("Period", header.CreationDate.Month.ToString(CultureInfo.InvariantCulture));
                Element("WorkDate", Date(header.CreationDate));
                Element("WorkType", header.InvoiceType);
                Element("SourceID", header.CreationUserId.ToString(CultureInfo.InvariantCulture));
                Element("SystemEntryDate", DateTimeValue(header.CreationDate));
                Element("CustomerID", CustomerId(header.EntityKeyId, header.EntityVat));
                // Working document lines are written as credit amounts with a tax point date and
                // no references.
                WriteLines(linesByDocument[Key(header)], false, true, false, null, null);
                End();
            }
            End();
        }

        /// <summary>The transport documents (delivery and transport notes ...).</summary>
        public void WriteMovementOfGoods(List<DocumentHeaderBE> headers, List<DocumentBodyBE> lines)
        {
            var linesByDocument = LinesByDocument(lines);
            var movements = headers.Where(x => linesByDocument.ContainsKey(Key(x))).ToList();
            // Cancelled movements are still listed below but counted in neither the line total nor
            // the quantity total.
            var valid = movements.Where(x => Status(x) != "A").ToList();

            Start("MovementOfGoods");
            // Counts the lines of the valid movements, not the documents.
            Element("NumberOfMovementLines", valid.Sum(x => linesByDocument[Key(x)].Count).ToString(CultureInfo.InvariantCulture));
            // Quantities are summed as absolute values, so return lines add to the issued total as
            // well.
            Element("TotalQuantityIssued", Number(valid.Sum(x => linesByDocument[Key(x)].Sum(l => Math.Abs(l.Quantity)))));

            foreach (var header in movements)
            {
                Start("StockMovement");
                Element("DocumentNumber", DocumentNumber(header));
                if (_withAtcud)
                    Element("ATCUD", string.IsNullOrWhiteSpace(header.ATCUD) ? Atcud(header.DocumentSeriesId, header.Number) : header.ATCUD);
                WriteDocumentStatus("MovementStatus", "MovementStatusDate", header, "Reason");
                WriteHash(header);
                Element("MovementDate", Date(header.CreationDate));
                Element("MovementType", header.InvoiceType);
                Element("SystemEntryDate", DateTimeValue(header.CreationDate));
                Element("CustomerID", CustomerId(header.EntityKeyId, header.EntityVat));
                Element("SourceID", header.CreationUserId.ToString(CultureInfo.InvariantCulture));
                Start("ShipTo");
                Start("Address");
                // Only the load and unload descriptions are known; city and postal code are
                // written as unknown and the country is the file's own region.
                Element("AddressDetail", Text(header.UnloadPlaceDescription, 210));
                Element("City", Unknown);
                Element("PostalCode", Unknown);
                Element("Country", _taxCountryRegion);
                End();
                End();
                Start("ShipFrom");
                Start("Address");
                Element("AddressDetail", Text(header.LoadPlaceDescription, 210));
                Element("City", Unknown);
                Element("PostalCode", Unknown);
                Element("Country", _taxCountryRegion);
                End();
                End();
                // An unset load date falls back to the creation date.
                DateTime start = header.LoadPlaceDate != DateTime.MinValue ? header.LoadPlaceDate : header.CreationDate;
                // A start earlier than the creation date is moved up to the creation date, so a
                // load at 09:00 on a note created at 10:00 starts at 10:00.
                Element("MovementStartTime", DateTimeValue(start < header.CreationDate ? header.CreationDate : start));
                if (!string.IsNullOrWhiteSpace(header.ATDocCodeId))
                    Element("ATDocCodeID", header.ATDocCodeId);
                // Movement lines are written as credit amounts and carry no tax point date.
                WriteLines(linesByDocument[Key(header)], false, false, false, null, null);
                End();
            }
            End();
        }

        /// <summary>The receipts: each settles invoices, paid by one or more payment mechanisms.</summary>
        public void WritePayments(List<ReceiptHeaderBE> receipts)
        {
            // Deleted receipts are still listed and counted, but they are left out of the credit
            // total.
            var valid = receipts.Where(x => !x.Deleted).ToList();

            Start("Payments");
            // The count includes deleted receipts, like the invoice and working document counts.
            Element("NumberOfEntries", receipts.Count.ToString(CultureInfo.InvariantCulture));
            Element("TotalDebit", Amount(0));
            // A receipt with no body list adds nothing to the total.
            Element("TotalCredit", Amount(valid.Sum(x => (x.ReceiptBodyList ?? new List<ReceiptBodyBE>()).Sum(b => Math.Abs(b.NetAmount)))));

            foreach (var receipt in receipts)
            {
                // Receipts have no stored status, so the deleted flag alone decides between
                // cancelled and normal.
                string status = receipt.Deleted ? "A" : "N";
                Start("Payment");
                // A blank document identifier falls back to the series and number, for example
                // "2/15".
                Element("PaymentRefNo", Text(receipt.DocumentIdentifier, 60, receipt.SerieId + "/" + receipt.Number));
                if (_withAtcud)
                    Element("ATCUD", string.IsNullOrWhiteSpace(receipt.ATCUD) ? Atcud(receipt.DocumentSeriesId, receipt.Number) : receipt.ATCUD);
                Element("Period", receipt.CreationDate.Month.ToString(CultureInfo.InvariantCulture));
                Element("TransactionDate", Date(receipt.CreationDate));
                // A blank payment type is written as "RG".
                Element("PaymentType", string.IsNullOrWhiteSpace(receipt.InvoiceTypeHolder) ? "RG" : receipt.InvoiceTypeHolder);
                Start("DocumentStatus");
                Element("PaymentStatus", status);
                Element("PaymentStatusDate", DateTimeValue(receipt.CreationDate));
                if (status == "A" && !string.IsNullOrWhiteSpace(receipt.StatusReason))
                    Element("Reason", Text(receipt.StatusReason, 50));
                Element("SourceID", receipt.CreationUserId.ToString(CultureInfo.InvariantCulture));
                Element("SourcePayment", string.IsNullOrWhiteSpace(receipt.SourcePaymentHolder) ? "P" : receipt.SourcePaymentHolder);
                End();
                // Each payment detail is written as its own method, dated with the receipt's
                // creation date; a null list writes none.
                foreach (var method in receipt.ReceiptPaymentDetailList ?? new List<ReceiptPaymentDetailBE>())
                {
                    Start("PaymentMethod");
                    // A blank payment mechanism is written as "OU".
                    Element("PaymentMechanism", string.IsNullOrWhiteSpace(method.PaymentMechanism) ? "OU" : method.PaymentMechanism);
                    Element("PaymentAmount", Amount(Math.Abs(method.NetAmount)));
                    Element("PaymentDate", Date(receipt.CreationDate));
                    End();
                }
                Element("SourceID", receipt.CreationUserId.ToString(CultureInfo.InvariantCulture));
                Element("SystemEntryDate", DateTimeValue(receipt.CreationDate));
                Element("CustomerID", CustomerId(receipt.EntityKeyId, receipt.EntityVat));

                // Receipt totals take the settled documents' net amounts and taxes from the body
                // lines, not from the payment methods, and all are credit amounts.
                decimal taxPayable = 0, netTotal = 0;
                int lineNumber = 0;
                foreach (var body in receipt.ReceiptBodyList ?? new List<ReceiptBodyBE>())
                {
                    lineNumber++;
                    Start("Line");
                    Element("LineNumber", lineNumber.ToString(CultureInfo.InvariantCulture));
                    Start("SourceDocumentID");
                    Element("OriginatingON", Text(body.DocumentIdentifier, 60));
                    Element("InvoiceDate", Date(body.CreationDate));
                    End();
                    Element("CreditAmount", Amount(Math.Abs(body.NetAmount)));
                    End();
                    // As in WriteLines, signs are dropped before summing.
                    netTotal += Math.Abs(body.NetAmount);
                    taxPayable += Math.Abs(body.TotalTaxes);
                }
                Start("DocumentTotals");
                Element("TaxPayable", Amount(taxPayable));
                Element("NetTotal", Amount(netTotal));
                // The gross total is the sum of the two unrounded running totals, so it can differ
                // by a cent from the two rounded values as written.
                Element("GrossTotal", Amount(netTotal + taxPayable));
                End();
                End();
            }
            End();
        }

        #endregion
    }
}
