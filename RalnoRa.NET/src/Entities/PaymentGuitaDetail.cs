/*
 * Holds a Guita payment record linked to a document, and through its base class can request a
 * refund for a transaction. RefundPayment shows a waiting dialog and sends the refund. If the
 * service returns no error message, it then queries the payment status at the returned location
 * and hands back that status's description. Every outcome comes back as a plain string: an
 * exception message, the service's error message, or the status description.
 */
using System;
using System.ComponentModel;
using System.Threading;
using RalnoRa.Business.Guita;
using RalnoRa.Entities.Guita;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    public class PaymentGuitaDetail : GuitaApiImplementationHelper
    {
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39963)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Id, "DocumentSerieId", "DocumentNumber")]
        public string DocumentIdentifier
        {
            get
            {
                // DocumentSerieId and DocumentNumber here match the names passed to
                // EntityLinkCellTemplate above.
                var docId = new DocumentIdentifier(DocumentTypeId, DocumentSerieId, DocumentNumber);
                return docId.StringIdentifier;
            }
        }

        public Guid Guid { get; set; }
        public int DocumentNumber { get; set; }
        public int DocumentSerieId { get; set; }
        public int DocumentTypeId { get; set; }
        public Guid TransactionId { get; set; }
        public Guid DocumentGuid { get; set; }
        public int Otp { get; set; }

        [DisplayNameLocalized(31816)]
        [ColumnWidth(100)]
        public string PhoneNumber { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(34624)]
        [AmountCellTemplate(true)]
        public decimal Amount { get; set; }
    }

    public class GuitaApiImplementationHelper
    {
        /// <summary>
        /// Each instance, and so each PaymentGuitaDetail, creates its own ApiManager.
        /// </summary>
        private readonly ApiManager _apiManager = new ApiManager();

        public string RefundPayment(Guid transactionId)
        {
            CancellationTokenSource cancelSource = null;

            cancelSource = MessageDispatcher.ShowWaitingDialog(Language.Translate(44282), true);

            var response = RefundRequest(Convert.ToString(transactionId));

            if (cancelSource != null)
            {
                // Cancels the token from ShowWaitingDialog after the request, whatever string the
                // request returned.
                cancelSource.Cancel();
            }

            return response;
        }

        private string RefundRequest(string transactionId)
        {
            var refund = new GenerateRefund();
            var locationResponse = new LocationResponse();

            refund.ParentTransactionId = transactionId;

            Exception refundError = null;
            // Blocks on .Result inside a new thread, which has no UI synchronization context. Join
            // then makes the caller wait for that thread, so the method stays synchronous.
            var xd = new Thread(() =>
            {
                try
                {
                    locationResponse = _apiManager.GenerateRefundPayment(refund).Result;
                }
                catch (Exception ex)
                {
                    refundError = ex;
                }
            });
            xd.Start();
            xd.Join();

            if (refundError != null)
            {
                // GetBaseException unwraps the AggregateException that .Result throws, so the
                // caller gets the innermost message rather than the wrapper's.
                return refundError.GetBaseException().Message;
            }


            if (locationResponse.ErrorMessage == null)
            {
                return GetStatusRequest(locationResponse.Location);
            }

            return locationResponse.ErrorMessage;

        }

        private string GetStatusRequest(string paymentId)
        {
            var getDataStatus = new TransactionDataResponse();

            var xd = new Thread(() =>
            {
                getDataStatus = _apiManager.GetPaymentStatus(paymentId).Result;
            });
            xd.Start();
            xd.Join();

            return getDataStatus.StatusReason.Description;
        }
    }
}
