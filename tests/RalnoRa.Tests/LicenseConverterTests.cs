/*
 * Checks that Converter.ProductConverter maps a product to its program and line and back again,
 * and that Delivery, which shares Rest's pair, maps back to XDRest.
 */
using RalnoRa.License;
using Xunit;

namespace RalnoRa.Tests
{
    public class LicenseConverterTests
    {
        [Fact]
        public void ProductMapsToProgramAndLineAndBack()
        {
            var pair = Converter.ProductConverter(XDProducts.XDPos);
            Assert.Equal(XDProg.XDPos, pair.Key);
            Assert.Equal(XDProgLine.Professional, pair.Value);
            Assert.Equal(XDProducts.XDPos, Converter.ProductConverter(pair.Key, pair.Value));

            // Delivery shares Rest's pair, so it comes back as Rest.
            var delivery = Converter.ProductConverter(XDProducts.XDDelivery);
            Assert.Equal(XDProducts.XDRest, Converter.ProductConverter(delivery.Key, delivery.Value));
        }
    }
}
