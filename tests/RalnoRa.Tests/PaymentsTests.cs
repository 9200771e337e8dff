/*
 * Runs MB WAY and Guita wallet payments against a local PaymentGateway that each test starts with
 * a single account token and disposes at the end of its using block. The Database fixture stores
 * the shop's MB WAY account once for the class, and the Guita test saves its own config before
 * starting its gateway. A checkout is opened, a phone request or OTP confirmation follows, status
 * checks poll the gateway, and refunds are judged against the payment stored for the origin
 * document. MBWayApiImplementationHelper._paymentCompleted is a static flag that these tests read.
 */
using System;
using RalnoRa.Business.Guita;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.Guita;
using RalnoRa.Entities.SIBS;
using RalnoRa.Utils;
using Stubs.PaymentGateway;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// MB WAY payments of a document (PaymentMBWayDetail, through SIBSPaymentManager and SIBSPaymentAPI) against the
    /// payment gateway stand-in on the port the App.config's SIBSServiceUri names, with the shop's gateway account
    /// stored in the Config table of a database the start creates; Guita wallet payments (ApiManager, the refund of
    /// PaymentGuitaDetail) against the same stand-in, which GuitaServiceUri names.
    /// </summary>
    [Collection("IniFile")]
    public class PaymentsTests : IClassFixture<PaymentsTests.Database>
    {
        /// <summary>
        /// IClassFixture builds this once for the class, after the StartedDatabase constructor has
        /// created the database. The Config row it saves is therefore present before any test runs.
        /// </summary>
        public class Database : StartedDatabase
        {
            public Database()
            {
                // The row is named after the licence number. Its token "shop-token" is the one the
                // first test gives the gateway, so only that test's checkout is accepted.
                new ConfigProvider().Save(new SIBSPayment { Name = XDLicence.Number, Token = "shop-token", RowKey = "shop-user" });
            }
        }

        /// <summary>
        /// Every call uses the same port, so each test disposes its gateway before the next test
        /// starts one. The token given here decides whether the stored shop token is accepted.
        /// </summary>
        private static PaymentGateway Gateway(string token)
        {
            var gateway = new PaymentGateway(47410);
            gateway.AddAccount(token, "shop-user");
            gateway.Start();
            return gateway;
        }

        [Fact]
        public void AnMBWayPaymentIsPendingUntilThePhonePaysItAndIsRefundedAtMostItsAmount()
        {
            using (var gateway = Gateway("shop-token"))
            {
                var payment = new PaymentMBWayDetail();
                var checkout = payment.GenerateCheckout("FS 1/7", 12.50m);
                Assert.True(checkout.Success, checkout.ErrorMessage);
                // The 12.50m requested comes back as the number 12.5 in the checkout data.
                Assert.Equal(12.5, checkout.Data.TotalAmount);
                Assert.Equal("FS 1/7", checkout.Data.Description);
                Assert.Equal("EUR", checkout.Data.Currency);

                var request = payment.GenerateMBWAY("912345678", checkout.Data.TransactionId, checkout.Data.TransactionSignature);
                Assert.Equal("MBWAY", request.Data.PaymentMethod);
                // Until the gateway marks the transaction paid, the status stays "Pending" and the
                // static flag stays false.
                Assert.Equal("Pending", payment.CheckPaymentStatus().Data.Status);
                Assert.False(MBWayApiImplementationHelper._paymentCompleted);

                Assert.True(gateway.Pay(checkout.Data.TransactionId));
                // After gateway.Pay, CheckPaymentStatus(true) reports "Success", and the flag
                // reads true afterwards.
                Assert.Equal("Success", payment.CheckPaymentStatus(true).Data.Status);
                Assert.True(MBWayApiImplementationHelper._paymentCompleted);

                // the credit note of the invoice refunds through the payment stored with the invoice
                var invoiceGuid = Guid.NewGuid();
                // The stored payment links the checkout's transaction to invoiceGuid under
                // mechanism "MW". IsRefundSucceeded reaches it through the reference's
                // OriginDocumentGuid.
                new PaymentMBWayDetailsProvider().Save(new PaymentMBWayDetail { Guid = Guid.NewGuid(), DocumentGuid = invoiceGuid, PaymentMechanism = "MW",
                    TransactionId = checkout.Data.TransactionId, Date = DateTime.Now, PhoneNumber = "912345678", Amount = 12.50m });
                var reference = new DocumentReferenceBE { OriginDocumentGuid = invoiceGuid };
                var creditNote = new SalesDocument { TotalAmount = 10m, EmissionReason = "Devolução", PaymentType = new PaymentTypeBE { PaymentMechanism = "MW" } };
                // A credit note of 10 is within the 12.50 paid, so the refund succeeds. At 13 it
                // exceeds that amount and is not "Success".
                Assert.Equal("Success", new PaymentMBWayDetail().IsRefundSucceeded(creditNote, reference));
                creditNote.TotalAmount = 13m;
                Assert.NotEqual("Success", new PaymentMBWayDetail().IsRefundSucceeded(creditNote, reference));
            }
        }

        [Fact]
        public void ATokenTheGatewayRefusesOpensNoCheckoutAndSendsNothingToThePhone()
        {
            // The gateway knows only "another-token", so the stored shop token is refused. The
            // later calls with made-up ids then return null Data instead of throwing.
            using (Gateway("another-token"))
            {
                var payment = new PaymentMBWayDetail();
                var checkout = payment.GenerateCheckout("FS 1/8", 5m);
                Assert.False(checkout.Success);
                Assert.Contains("Invalid or expired token.", checkout.ErrorMessage);
                Assert.False(MBWayApiImplementationHelper._paymentCompleted);

                var request = payment.GenerateMBWAY("912345678", "any", "any");
                Assert.Null(request.Data);
                Assert.Null(payment.CheckPaymentStatus().Data);
            }
        }

        [Fact]
        public void AGuitaPaymentIsRefundedOnlyOnceThePhonesCodeConfirmedIt()
        {
            // The token is stored encrypted with the licence number as key. The gateway account is
            // the plain "wallet-token" that was encrypted here.
            new ConfigProvider().Save(new GuitaPaymentConfig { ClientId = "shop", SecretKey = "secret", Token = SimpleCrypt.Encrypt("wallet-token", XDLicence.Number) });
            using (var gateway = Gateway("wallet-token"))
            {
                var checkout = new ApiManager().CreateCheckout(new GenerateCheckout { Mobile = "912345678", Amount = 8.40m }).Result;
                Assert.Null(checkout.ErrorMessage);
                string authorization = checkout.Location;
                // Before the phone's OTP confirms the checkout, refunding its authorization id
                // gives "Indeferido".
                Assert.Equal("Indeferido", new PaymentGuitaDetail().RefundPayment(Guid.Parse(authorization)));

                // gateway.GuitaOtp supplies the code the phone would receive for this
                // authorization. Confirming with it opens a payment whose status is read from
                // confirmation.Location.
                var confirmation = new ApiManager().GeneratePayment(new GeneratePayment { ParentTransactionId = authorization, Otp = gateway.GuitaOtp(authorization) }).Result;
                var paid = new ApiManager().GetPaymentStatus(confirmation.Location).Result;
                Assert.Equal("Aceitado", paid.StatusReason.Description);
                Assert.Equal("8.40", paid.Amount);
                // Once the payment is accepted with amount "8.40", the same authorization refunds
                // as "Aceitado".
                Assert.Equal("Aceitado", new PaymentGuitaDetail().RefundPayment(Guid.Parse(authorization)));
            }
        }
    }
}
