/*
 * Checks that a partner's sales document passed to B2BSalesDocumentProcessor becomes a purchase
 * document, held in the processor's CurrentDocument and built on the local items. PartnerSale
 * builds the incoming document. Every line has quantity 3, net price 10 and a 5% first discount,
 * so each carried line can be compared as one string. The second test turns on the global item
 * auto-creation settings and sets them back in a finally block, because GlobalVars is static and
 * would otherwise keep auto-creation on for later tests.
 */
using System.Collections.ObjectModel;
using System.Linq;
using RalnoRa.Business.B2B;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// A partner's sales document taken in as a local purchase (B2BSalesDocumentProcessor) on the database the program made.
    /// </summary>
    [Collection("IniFile")]
    public class DeliveryB2BTests : DocsSalesDatabase
    {
        /// <summary>
        /// Each code given becomes one line with the same description, quantity, discount and
        /// price. The document identifier comes back as the purchase's ExtraDocReference.
        /// </summary>
        private static SalesDocument PartnerSale(params string[] items) => new SalesDocument
        {
            DocumentIdentifier = "FT P/7",
            Details = new ObservableCollection<SalesDocumentDetail>(items.Select(i => new SalesDocumentDetail
            {
                Item = new ItemBE { KeyId = i, Description = "Bolo do parceiro" }, Quantity = 3, DiscountPercent = new DiscountPercentage { Percentage1 = 5 }, Price = new Price { NetPrice = 10m }
            }))
        };

        [Fact]
        public void APartnerSaleBecomesAPurchaseOfTheLocalItemAndAnUnknownItemIsReported()
        {
            var supplier = new Entity { KeyId = "F1", EntityType = 2, Name = "Parceiro Lda", Vat = "501234560" };
            var processor = new B2BSalesDocumentProcessor(_db);

            // B1 exists in the database and ZZ does not, so only B1 becomes a purchase line and ZZ
            // is named in the response's ErrorList.
            var response = processor.Process(PartnerSale("B1", "ZZ"), supplier);

            var purchase = processor.CurrentDocument;
            Assert.Equal((int)EDocumentType.Purchase, purchase.TypeEntity.DocumentType);
            Assert.Equal(new[] { "F1", "FT P/7" }, new[] { purchase.Entity.KeyId, purchase.ExtraDocReference });
            // Writes each line as key, quantity, price and discount, with the price in the
            // invariant culture, so B1 with 3 at 10 and 5% reads "B1 3 10.00 5" on any machine
            // locale.
            Assert.Equal(new[] { "B1 3 10.00 5" }, purchase.Details.Select(d => d.ItemKeyId + " " + d.Quantity.ToString("0") + " " + d.Price.NetPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + d.DiscountPercent.Percentage1.ToString("0")));
            Assert.Equal(new[] { "Item ZZ was not found." }, response.ErrorList);
        }

        [Fact]
        public void WithItemAutoCreationOnAnUnknownPartnerItemBecomesANewItemOfItsCode()
        {
            var settings = GlobalVars.GlobalXConfigBE.OtherConfigurations.ItemAutoCreationSettings;
            settings.Active = true;
            // New items are modelled on the existing item B1, named by its Guid.
            settings.ItemModelGuid = new ItemProvider(_db).Get("B1").Guid;
            try
            {
                var processor = new B2BSalesDocumentProcessor(_db);
                // No supplier is passed here. The unknown code ZZ still becomes a line of a new
                // item that keeps its code and the partner's description.
                Assert.True(processor.Process(PartnerSale("ZZ"), null).Success);
                var line = processor.CurrentDocument.Details.Single();
                Assert.Equal(new[] { "ZZ", "Bolo do parceiro", "3" }, new[] { line.Item.KeyId, line.Item.Description, line.Quantity.ToString("0") });
                Assert.True(line.Status.HasFlag(ObjectStatus.NewItem));
            }
            finally
            {
                settings.Active = false;
            }
        }
    }
}
