/*
 * Saves a voucher and a payment against it in the shared widgets database. The payment is read
 * back with its voucher attached, then removed through its document's type, series and number.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Voucher payments of a document on the program's own schema (the widgets' database).
    /// </summary>
    [Collection("Widgets")]
    public class SalesVoucherTests
    {
        readonly DbUniversal _db;

        public SalesVoucherTests(WidgetsDatabase database)
        {
            _db = Db.CurrentDatabase;
        }

        [Fact]
        public void VoucherPaymentIsReadBackAndGoesWithItsDocument()
        {
            var voucher = new Voucher { Guid = Guid.NewGuid(), DocGuid = Guid.NewGuid(), TotalValue = 20m };
            new VoucherProvider(_db).Save(voucher);
            var provider = new VoucherPaymentDetailProvider(_db);
            var payment = new VoucherPaymentDetail { Guid = Guid.NewGuid(), VoucherGuid = voucher.Guid, DocTypeId = 3, DocSerieId = 1, DocNumber = 7, Amount = 12.5m };
            Assert.True(provider.Save(payment, true));

            var stored = provider.Get(payment.Guid.ToString());
            Assert.Equal(payment.VoucherGuid, stored.VoucherGuid);
            Assert.Equal(12.5m, stored.Amount);
            // The stored payment comes back with its Voucher filled in, holding the total of 20.
            Assert.Equal(20m, stored.Voucher.TotalValue);
            // The string overload returns null when the text is not a Guid.
            Assert.Null(provider.Get("not a guid"));

            // 3, 1 and 7 are the payment's DocTypeId, DocSerieId and DocNumber; afterwards the
            // Guid overload finds nothing.
            Assert.True(provider.Delete(3, 1, 7));
            Assert.Null(provider.Get(payment.Guid));
        }
    }
}
