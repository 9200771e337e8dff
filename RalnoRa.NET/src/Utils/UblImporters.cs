/*
 * Builds a purchase document from a UBL invoice XML file that the user picks. Import shows an
 * open-file dialog, deserializes the file into InvoiceType, finds the supplier entity by tax
 * number, and then copies the header values and each invoice line into an ImportedDocumentInfo.
 * GetEntityFromVat matches a tax number against the shared GlobalVars entity list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    public class UblImporters : Business.Document.IDocumentImporter
    {
        public string Name =>
            Localization.Language.Translate(46192);

        public string ToolTip =>
            "Importação de ficheiro xml no formato CIUS-PT (Ubl)";

        public Uri Icon16 =>
            new Uri("pack://application:,,,/RalnoRa.Resources;component/Images/16x16/document-import.png", UriKind.RelativeOrAbsolute);

        public Uri Icon32 =>
            new Uri("pack://application:,,,/RalnoRa.Resources;component/Images/32x32/document-import.png", UriKind.RelativeOrAbsolute);

        public bool CanBeLoaded(EDocumentType documentType)
        {
            // The importer is offered for purchase documents and no other document type.
            return documentType == EDocumentType.Purchase;
        }

        public Business.Document.ImportedDocumentInfo Import()
        {
            var fileName = FileChooserDispatcher.ShowOpenFileDialog("", "", "Xml (*.xml)|*.xml");

            if (string.IsNullOrEmpty(fileName))
            {
                // A cancelled dialog returns null, so no file is opened and no document is built.
                return null;
            }

            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(UBL_jallaNor.InvoiceType));

            using (System.IO.Stream reader = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                var xmlDoc = serializer.Deserialize(reader) as UBL_jallaNor.InvoiceType;
                // Deserialization throws for a root of another type, and the member chains
                // below throw if the supplier party is absent; a missing due date leaves DueDate
                // unset, and a line without the seller's item identification has no KeyId.
                var accountingSupllierParty = xmlDoc.AccountingSupplierParty.Party;

                // The entity is first looked up by the company ID of the first party tax scheme,
                // and an absent due date becomes default(DateTime).
                var document = new Business.Document.ImportedDocumentInfo()
                {
                    Entity = GetEntityFromVat(accountingSupllierParty.PartyTaxScheme.FirstOrDefault()?.CompanyID?.Value),
                    DocumentNumber = xmlDoc.ID.Value,
                    CreationDate = xmlDoc.IssueDate.Value,
                    DueDate = xmlDoc.DueDate?.Value ?? default(DateTime),
                    Details = new List<ItemDetailImport>()
                };

                if (document.Entity == null)
                {
                    // This fallback runs only when the tax scheme lookup found no entity, and it
                    // uses the identification whose scheme is "0001"; if none matches, Entity
                    // stays null.
                    document.Entity = GetEntityFromVat(accountingSupllierParty.PartyIdentification.Find(x => x.ID?.SchemeID == "0001")?.ID.Value);
                }

                // HeaderDiscountAmount is assigned only when the allowance total is present in the
                // file.
                if (xmlDoc.LegalLegalMonetaryTotal.AllowanceTotalAmount != null)
                {
                    document.HeaderDiscountAmount = xmlDoc.LegalLegalMonetaryTotal.AllowanceTotalAmount.Value;
                }
                
                // Each invoice line adds exactly one detail, in file order, and NetPrice takes the
                // unit price amount as is, not multiplied by the quantity.
                foreach (var invoiceLine in xmlDoc.InvoiceLine)
                {
                    document.Details.Add(new ItemDetailImport()
                    {
                        KeyId = invoiceLine.Item.SellersItemIdentification?.ID.Value,
                        Description = invoiceLine.Item.Name.Value,
                        Quantity = invoiceLine.InvoicedQuantity.Value,
                        NetPrice = invoiceLine.Price.PriceAmount.Value
                    });
                }

                return document;
            }
        }

        private Entity GetEntityFromVat(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // The first two characters are dropped, so "PT123456789" is looked up as "123456789";
            // a non-blank value shorter than two characters makes Substring throw.
            var vat = value.Substring(2);

            // The first entity whose Vat matches exactly is returned, or null if none does.
            return GlobalVars.GlobalListEntity.Find(x => x.Vat == vat);
        }
    }
}
