/*
 * Runs JallanorClient against an EInvoicingService started on port 47430 for one tax number and
 * password. Every call needs a token from GetToken first. Sending a document returns a request
 * Guid, and GetRequestStatus with that Guid reports how processing ended. The first test covers
 * sign-in and an accepted invoice; the second covers a refused document kind and an invoice whose
 * totals don't agree.
 */
using System;
using RalnoRa.Service.Jallanor;
using Stubs.EInvoicingService;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// JallanorClient sends a UBL document to the e-invoicing access point and reads how its processing ended, against
    /// the stand-in on the port the App.config's JallanorServiceUri names.
    /// </summary>
    public class ServiceEInvoicingTests
    {
        private static EInvoicingService Service()
        {
            var service = new EInvoicingService("501234560", "segredo", 47430);
            service.Start();
            return service;
        }

        [Fact]
        public void ASignedInClientSendsAnInvoiceAndReadsItFinished()
        {
            using (Service())
            {
                var client = new JallanorClient();
                // A wrong password yields null rather than an exception.
                Assert.Null(client.GetToken("501234560", "errado"));
                string token = client.GetToken("501234560", "segredo");
                Assert.False(string.IsNullOrEmpty(token));

                // The UBL body comes from UBLjallaNorTests.InvoiceWithVat, issued for the same tax
                // number the service was started with.
                var sent = client.PostDocumentRequest(token, "PT", DocumentType.Invoice, UBLjallaNorTests.InvoiceWithVat("501234560"));
                Assert.True(sent.Success, sent.GetErrorMessage());
                Assert.NotEqual(Guid.Empty, sent.ResponseData);

                var state = client.GetRequestStatus(token, sent.ResponseData);
                Assert.True(state.Success, state.GetErrorMessage());
                Assert.Equal(DocumentProcessingStatus.Finished, state.ResponseData);
            }
        }

        [Fact]
        public void AWrongKindIsRefusedAndWrongTotalsEndInError()
        {
            using (Service())
            {
                var client = new JallanorClient();
                string token = client.GetToken("501234560", "segredo");
                string invoice = UBLjallaNorTests.InvoiceWithVat("501234560");

                // An invoice body sent as a credit note is refused at once, with
                // DocumentTypeMismatch in the error.
                var refused = client.PostDocumentRequest(token, "PT", DocumentType.CreditNote, invoice);
                Assert.False(refused.Success);
                Assert.Contains("DocumentTypeMismatch", refused.GetErrorMessage());

                // Raising PayableAmount from 20.29 to 21.29 is still accepted when sent; the
                // mismatch only shows when the status is read, as Error.
                var sent = client.PostDocumentRequest(token, "PT", DocumentType.Invoice, invoice.Replace(">20.29</cbc:PayableAmount>", ">21.29</cbc:PayableAmount>"));
                Assert.True(sent.Success, sent.GetErrorMessage());
                var state = client.GetRequestStatus(token, sent.ResponseData);
                Assert.True(state.Success, state.GetErrorMessage());
                Assert.Equal(DocumentProcessingStatus.Error, state.ResponseData);
            }
        }
    }
}
