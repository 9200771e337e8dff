/*
 * A small UBL 2.1 supplier invoice, kept as text with a {VAT} token, is read back through
 * XmlSerializer. The first test deserialises it into InvoiceType and checks header dates, supplier
 * party, allowance, tax and both lines. The second test round-trips an UnstructuredPriceType
 * fragment. UblImportersTests uses the same Invoice text and InvoiceWithVat helper, so changing an
 * element here changes what those import tests see.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UBL_jallaNor;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Invoice's amounts agree with one another. The lines are 3 × 2.50 = 7.50 and 2.5 × 4.20 =
    /// 10.50, which sum to 18.00; the 1.50 allowance leaves 16.50 taxable, and 3.79 tax brings it
    /// to 20.29 payable. Only the first line has a ClassifiedTaxCategory.
    /// </summary>
    public class UBLjallaNorTests
    {
        // A small UBL 2.1 (CIUS-PT) supplier invoice: two lines, a supplier VAT number, a header allowance.
        internal const string Invoice = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<Invoice xmlns=""urn:oasis:names:specification:ubl:schema:xsd:Invoice-2""
         xmlns:cac=""urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2""
         xmlns:cbc=""urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2"">
  <cbc:CustomizationID>urn:cen.eu:en16931:2017#compliant#urn:feap.gov.pt:CIUS-PT:2.1.1</cbc:CustomizationID>
  <cbc:ID>FT 2024/17</cbc:ID>
  <cbc:IssueDate>2024-03-05</cbc:IssueDate>
  <cbc:DueDate>2024-04-04</cbc:DueDate>
  <cbc:InvoiceTypeCode>380</cbc:InvoiceTypeCode>
  <cbc:DocumentCurrencyCode>EUR</cbc:DocumentCurrencyCode>
  <cac:AccountingSupplierParty>
    <cac:Party>
      <cac:PartyIdentification><cbc:ID schemeID=""0001"">PT{VAT}</cbc:ID></cac:PartyIdentification>
      <cac:PartyName><cbc:Name>Fornecedor Teste Lda</cbc:Name></cac:PartyName>
      <cac:PostalAddress>
        <cbc:StreetName>Rua do Teste 1</cbc:StreetName>
        <cbc:CityName>Lisboa</cbc:CityName>
        <cbc:PostalZone>1000-001</cbc:PostalZone>
        <cac:Country><cbc:IdentificationCode>PT</cbc:IdentificationCode></cac:Country>
      </cac:PostalAddress>
      <cac:PartyTaxScheme>
        <cbc:CompanyID>PT{VAT}</cbc:CompanyID>
        <cac:TaxScheme><cbc:ID>VAT</cbc:ID></cac:TaxScheme>
      </cac:PartyTaxScheme>
      <cac:PartyLegalEntity><cbc:RegistrationName>Fornecedor Teste Lda</cbc:RegistrationName></cac:PartyLegalEntity>
    </cac:Party>
  </cac:AccountingSupplierParty>
  <cac:AccountingCustomerParty>
    <cac:Party>
      <cac:PartyTaxScheme>
        <cbc:CompanyID>PT999999990</cbc:CompanyID>
        <cac:TaxScheme><cbc:ID>VAT</cbc:ID></cac:TaxScheme>
      </cac:PartyTaxScheme>
    </cac:Party>
  </cac:AccountingCustomerParty>
  <cac:AllowanceCharge>
    <cbc:ChargeIndicator>false</cbc:ChargeIndicator>
    <cbc:Amount currencyID=""EUR"">1.50</cbc:Amount>
  </cac:AllowanceCharge>
  <cac:TaxTotal>
    <cbc:TaxAmount currencyID=""EUR"">3.79</cbc:TaxAmount>
    <cac:TaxSubtotal>
      <cbc:TaxableAmount currencyID=""EUR"">16.50</cbc:TaxableAmount>
      <cbc:TaxAmount currencyID=""EUR"">3.79</cbc:TaxAmount>
      <cac:TaxCategory>
        <cbc:ID>S</cbc:ID>
        <cbc:Percent>23</cbc:Percent>
        <cac:TaxScheme><cbc:ID>VAT</cbc:ID></cac:TaxScheme>
      </cac:TaxCategory>
    </cac:TaxSubtotal>
  </cac:TaxTotal>
  <cac:LegalMonetaryTotal>
    <cbc:LineExtensionAmount currencyID=""EUR"">18.00</cbc:LineExtensionAmount>
    <cbc:TaxExclusiveAmount currencyID=""EUR"">16.50</cbc:TaxExclusiveAmount>
    <cbc:TaxInclusiveAmount currencyID=""EUR"">20.29</cbc:TaxInclusiveAmount>
    <cbc:AllowanceTotalAmount currencyID=""EUR"">1.50</cbc:AllowanceTotalAmount>
    <cbc:PayableAmount currencyID=""EUR"">20.29</cbc:PayableAmount>
  </cac:LegalMonetaryTotal>
  <cac:InvoiceLine>
    <cbc:ID>1</cbc:ID>
    <cbc:InvoicedQuantity unitCode=""C62"">3</cbc:InvoicedQuantity>
    <cbc:LineExtensionAmount currencyID=""EUR"">7.50</cbc:LineExtensionAmount>
    <cac:Item>
      <cbc:Name>Parafuso M6</cbc:Name>
      <cac:SellersItemIdentification><cbc:ID>PAR-M6</cbc:ID></cac:SellersItemIdentification>
      <cac:ClassifiedTaxCategory>
        <cbc:ID>S</cbc:ID>
        <cbc:Percent>23</cbc:Percent>
        <cac:TaxScheme><cbc:ID>VAT</cbc:ID></cac:TaxScheme>
      </cac:ClassifiedTaxCategory>
    </cac:Item>
    <cac:Price><cbc:PriceAmount currencyID=""EUR"">2.50</cbc:PriceAmount></cac:Price>
  </cac:InvoiceLine>
  <cac:InvoiceLine>
    <cbc:ID>2</cbc:ID>
    <cbc:InvoicedQuantity unitCode=""KGM"">2.5</cbc:InvoicedQuantity>
    <cbc:LineExtensionAmount currencyID=""EUR"">10.50</cbc:LineExtensionAmount>
    <cac:Item>
      <cbc:Name>Cola branca</cbc:Name>
      <cac:SellersItemIdentification><cbc:ID>COL-01</cbc:ID></cac:SellersItemIdentification>
    </cac:Item>
    <cac:Price><cbc:PriceAmount currencyID=""EUR"">4.20</cbc:PriceAmount></cac:Price>
  </cac:InvoiceLine>
</Invoice>";

        /// <summary>
        /// Replaces every {VAT} token, in both the PartyIdentification ID and the PartyTaxScheme
        /// CompanyID, after their PT prefix. For example, 501234560 gives PT501234560 in both
        /// places.
        /// </summary>
        internal static string InvoiceWithVat(string vat) => Invoice.Replace("{VAT}", vat);

        [Fact]
        public void InvoiceDeserialisesThroughXmlSerializer()
        {
            // The same serializer the importer builds.
            var serializer = new XmlSerializer(typeof(InvoiceType));
            // Deserialize throws InvalidOperationException when the root element does not match
            // what InvoiceType expects. The "was not expected" text that the importer tests look
            // for comes from that exception.
            var invoice = (InvoiceType)serializer.Deserialize(new StringReader(InvoiceWithVat("501234560")));

            // Element text is read through Value. Attributes come through properties such as
            // SchemeID, CurrencyID and UnitCode.
            Assert.Equal("FT 2024/17", invoice.ID.Value);
            // The xs:date text 2024-03-05 becomes a DateTime at midnight, so it equals new
            // DateTime(2024, 3, 5).
            Assert.Equal(new DateTime(2024, 3, 5), invoice.IssueDate.Value);
            Assert.Equal(new DateTime(2024, 4, 4), invoice.DueDate.Value);

            var supplier = invoice.AccountingSupplierParty.Party;
            // Single both reads the element and fails unless exactly one PartyTaxScheme came
            // through. The CompanyID keeps its PT prefix.
            Assert.Equal("PT501234560", supplier.PartyTaxScheme.Single().CompanyID.Value);
            Assert.Equal("0001", supplier.PartyIdentification.Single().ID.SchemeID);
            Assert.Equal("Lisboa", supplier.PostalAddress.CityName.Value);
            Assert.Equal(1.50m, invoice.LegalLegalMonetaryTotal.AllowanceTotalAmount.Value);
            // A ChargeIndicator of false marks this AllowanceCharge as an allowance. Its 1.50
            // matches the AllowanceTotalAmount above.
            Assert.False(invoice.AllowanceCharge.Single().ChargeIndicator.Value);
            Assert.Equal(23m, invoice.TaxTotal.Single().TaxSubtotal.Single().TaxCategory.Percent.Value);

            Assert.Equal(2, invoice.InvoiceLine.Count);
            // The second line tests a fractional quantity in KGM and an Item without a
            // ClassifiedTaxCategory. This shows that the optional tax block may be absent.
            var second = invoice.InvoiceLine[1];
            Assert.Equal("COL-01", second.Item.SellersItemIdentification.ID.Value);
            Assert.Equal("Cola branca", second.Item.Name.Value);
            Assert.Equal(2.5m, second.InvoicedQuantity.Value);
            Assert.Equal("KGM", second.InvoicedQuantity.UnitCode);
            Assert.Equal(4.20m, second.Price.PriceAmount.Value);
            Assert.Equal("EUR", second.Price.PriceAmount.CurrencyID);
        }

        [Fact]
        public void UnstructuredPriceKeepsTheCurrencyOfItsAmount()
        {
            const string xml = @"<UnstructuredPrice xmlns=""urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"" xmlns:cbc=""urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2"">
  <cbc:PriceAmount currencyID=""EUR"">12.50</cbc:PriceAmount><cbc:TimeAmount>per hour</cbc:TimeAmount></UnstructuredPrice>";
            var serializer = new XmlSerializer(typeof(UnstructuredPriceType));
            var written = new StringWriter();
            // Reading and writing go through the same serializer, so anything the type drops on
            // reading is missing from written.
            serializer.Serialize(written, serializer.Deserialize(new StringReader(xml)));

            // The asserts match text with no namespace prefix and with currencyID as the first
            // attribute. They hold only while the serializer writes PriceAmount in that form.
            Assert.Contains(@"<PriceAmount currencyID=""EUR""", written.ToString());
            Assert.Contains(">12.50</PriceAmount>", written.ToString());
            Assert.Contains(">per hour</TimeAmount>", written.ToString());
        }
    }
}
