/*
 * Holds an MB WAY payment record for a document. Through its base class it drives the payment
 * service's checkout, MB WAY request, status polling, deletion, cancellation and refund. The
 * expected order is GenerateCheckout, which stores the checkout in _transactionData, then
 * GenerateMBWAY, then CheckPaymentStatus. DeleteOrder and CancelOrder also do nothing without a
 * stored checkout, while RefundPayment needs only a transaction id. Each service call blocks on
 * .Result inside a new thread that is joined at once, and caught failures are logged and turned
 * into an empty response or false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RalnoRa.Business.SIBS;
using RalnoRa.Data;
using RalnoRa.Entities.SIBS;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;


namespace RalnoRa.Entities
{
    public class PaymentMBWayDetail : MBWayApiImplementationHelper
    {
        /// <summary>
        /// Hash of the values at construction. Nothing refreshes it, so any property set
        /// afterwards, including by an object initializer, makes HasChanges true until the value is
        /// set back.
        /// </summary>
        private int _initialHashCode;
        private int _businessAccountId;

        public PaymentMBWayDetail()
        {
            _initialHashCode = ComputeStateHash();
            _businessAccountId = 0;
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39963)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Id, "SerieId", "Number")]
        public string DocumentIdentifier
        {
            get
            {
                var docId = new DocumentIdentifier(DocumentTypeId, SerieId, Number);
                return docId.StringIdentifier;
            }
        }

        public Guid Guid { get; set; }
        public int Type { get; set; }
        public int Number { get; set; }
        public int SerieId { get; set; }
        public int DocumentTypeId { get; set; }
        public int PaymentTypeId { get; set; }
        public string PaymentMechanism { get; set; }
        public string TransactionId { get; set; }
        public Guid DocumentGuid { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(32054)]
        [DateCellTemplate(false, false)]
        [ColumnWidth(100)]
        public DateTime Date { get; set; }

        [DisplayNameLocalized(31816)]
        [ColumnWidth(100)]
        public string PhoneNumber { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(34624)]
        [AmountCellTemplate(true)]
        public decimal Amount { get; set; }

        public int BusinessAccountId { get; set; }

        /// <summary>
        /// Shallow copy that also copies the base class fields. The clone therefore shares
        /// _sibsManager and the stored checkout with the original, and inherits its
        /// _initialHashCode.
        /// </summary>
        public PaymentMBWayDetail Clone()
        {
            return (PaymentMBWayDetail) MemberwiseClone();
        }

        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;
            return false;
        }

        /// <summary>
        /// Covers every stored property. DocumentIdentifier is left out, since it is derived from
        /// DocumentTypeId, SerieId and Number, which are all included.
        /// </summary>
        private int ComputeStateHash()
        {
            return Hash.OfValues(Guid, Type, Number, SerieId, DocumentTypeId, PaymentTypeId, PaymentMechanism,
                TransactionId, DocumentGuid, Date, PhoneNumber, Amount, BusinessAccountId);
        }
    }

    public class MBWayApiImplementationHelper
    {
        /// <summary>
        /// Static, so one flag is shared by every instance and thread. GenerateCheckout clears it,
        /// and a "Success" status from CheckPaymentStatus or GenerateMBWAY sets it.
        /// </summary>
        public static bool _paymentCompleted = false;

        private SIBSPaymentManager _sibsManager = new SIBSPaymentManager();
        private TransactionResponseData _transactionData = new TransactionResponseData();

        /// <summary>
        /// Prefixed, with "#", to the phone number in GenerateMBWAY.
        /// </summary>
        private readonly string _receivecheckCodCountry = "351";
        /// <summary>
        /// Status text that MB WAY responses and back-office PaymentStatus values are compared
        /// against; IsRefundSucceeded also returns it as-is on success.
        /// </summary>
        private readonly string _successMWayResponse = "Success";
        private readonly string _currency = "EUR";


        /// <summary>
        /// Polls the stored checkout's status by its RowKey, passing forceStatusCheck through to
        /// the manager unchanged. Returns the provider's response whatever its status.
        /// </summary>
        public TransactionResponseData CheckPaymentStatus(bool forceStatusCheck = false)
        {
            var transactionResponse = new TransactionResponseData();

            try
            {
                // Throws, and is logged, when no checkout exists yet, because
                // _transactionData.Data is null (read here: thrown on the thread below it ended the process).
                string rowKey = _transactionData.Data.RowKey;
                var xd = new Thread(() =>  
                {
                    transactionResponse = _sibsManager.GetPaymentStatus(rowKey, forceStatusCheck).Result;
                });
                xd.Start();
                xd.Join();

                // Only a Data.Status equal to "Success" sets the shared completed flag; any other
                // status leaves the flag as it was.
                if (transactionResponse.Data != null && transactionResponse.Data.Status == _successMWayResponse)
                {
                    _paymentCompleted = true;
                    Task.Delay(2000);
                    return transactionResponse;
                }

            }
            catch (Exception ex)
            {
                string xdErrorMessage = Language.Translate(42172);

                Log.Write("Error: " + xdErrorMessage, ex.Message);
            }
            return transactionResponse;
        }

        /// <summary>
        /// Each call asks the manager for a fresh merchant transaction id and replaces
        /// _transactionData with the new checkout, so later calls on this instance use the latest
        /// one.
        /// </summary>
        public TransactionResponseData GenerateCheckout(string documentIdentifier, decimal amount)
        {
            try
            {
                var xd = new Thread(() =>
                {
                     string merchantTransactionId = _sibsManager.GenerateMerchantTransactionId();
                     _transactionData = _sibsManager.CreateCheckout(merchantTransactionId, documentIdentifier, amount, _currency).Result;
                });
                xd.Start();
                xd.Join();
                // A new checkout is not paid yet; CheckPaymentStatus sets the flag once the provider reports "Success".
                _paymentCompleted = false;

                return _transactionData;

            }
            catch (Exception ex)
            {
                string xdErrorMessage = Language.Translate(42172);
                
                Log.Write("Error: " + xdErrorMessage, ex.Message);
            }

            // On a caught exception the caller gets an empty response, while _transactionData
            // keeps whatever was last assigned to it.
            return new TransactionResponseData();
        }
        
        public TransactionResponseData GenerateMBWAY(string phoneNumber, string transactionId, string transactionSignature)
        {
            try
            {
                // Without a successful stored checkout, no request is sent and an empty response
                // comes back.
                if (_transactionData.Success && _transactionData.Data != null)
                {
                    TransactionResponseData response = new TransactionResponseData();

                    // Example: phone "123456789" is sent as "351#123456789".
                    var _phoneNumber = _receivecheckCodCountry + "#" + phoneNumber;
                    
                    var xd = new Thread(() =>
                    {
                        response = _sibsManager.GenerateMBWAYPayment(_phoneNumber, transactionId, transactionSignature).Result;
                    });
                    xd.Start();
                    xd.Join();
                    
                    // A response with Data is returned whether or not its status is "Success", and
                    // only the success case sets _paymentCompleted. A response with null Data
                    // falls through to an empty one.
                    if (response.Data != null)
                    {
                        if (response.Data.Status == _successMWayResponse)
                        {
                            _paymentCompleted = true;
                            return response;
                        }
                        else
                        {
                            return response;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string xdErrorMessage = Language.Translate(42172);
                
                Log.Write("Error: " + xdErrorMessage, ex.Message);
            }

            return new TransactionResponseData();
        }

        public TransactionResponseData DeleteOrder(string transactionId)
        {
            
            try
            {
                // The stored checkout only gates the call; the id actually sent is the
                // transactionId argument.
                if (_transactionData.Data != null)
                {
                    TransactionResponseData response = new TransactionResponseData();
                    var xd = new Thread(() =>
                    {
                        response = _sibsManager.DeleteOrderPayment(transactionId).Result;
                    });
                    xd.Start();
                    xd.Join();

                    return response;
                }
            }
            catch (Exception ex)
            {
                string xdErrorMessage = Language.Translate(42172);
                Log.Write("Error: " + xdErrorMessage, ex.Message);
            }

            return new TransactionResponseData();
        }

        public TransactionBackOfficeResponse CancelOrder(string transactionId, decimal amount, string cancelationReason = null)
        {
            try
            {
                if (_transactionData.Data != null)
                {
                    TransactionBackOfficeResponse cancellationResponse = new TransactionBackOfficeResponse();
                    
                        var xd = new Thread(() =>
                        {
                            // "CancellationPayment" selects the back-office operation. The licence
                            // number, the reason (null when omitted), the amount and "EUR" are
                            // sent with it.
                            cancellationResponse = _sibsManager.ExecutePaymentEndpointBackOffice("CancellationPayment", XDLicence.Number, cancelationReason, amount, _currency, transactionId).Result;
                        });
                        xd.Start();
                        xd.Join();

                        return cancellationResponse;
                    
                }
            }
            catch (Exception ex)
            {
                string xdErrorMessage = Language.Translate(42172);
                Log.Write("Error: " + xdErrorMessage, ex.Message);
            }

            return new TransactionBackOfficeResponse(); 
        }

        /// <summary>
        /// True only when the back-office reply has Data whose PaymentStatus is "Success"; null
        /// Data or a caught exception gives false. Needs no stored checkout.
        /// </summary>
        public bool RefundPayment(string transactionId, decimal Amount, string description)
        {
            try
            {
                var refundResponse = new TransactionBackOfficeResponse();

                var xd = new Thread(() =>
                {
                    refundResponse = _sibsManager.ExecutePaymentEndpointBackOffice("RefundPayment", XDLicence.Number, description, Amount, _currency, transactionId).Result;
                });
                xd.Start();
                xd.Join();

                if (refundResponse.Data != null)
                {
                    return refundResponse.Data.PaymentStatus == _successMWayResponse;
                }
            }catch (Exception ex)
            {
                string xdErrorMessage = Language.Translate(42172);
                
                Log.Write("Error: " + xdErrorMessage, ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns the untranslated "Success" when the refund goes through and a translated message
        /// otherwise, so callers recognise success by that exact text. Checks run in this order: a
        /// stored MB WAY payment exists for the origin document, the document total is not above
        /// the paid amount, the payment mechanism is "MW", a transaction id is present, and finally
        /// the refund call.
        /// </summary>
        public string IsRefundSucceeded(ItemTransactionDocument document, DocumentReferenceBE transaction)
        {
            var provider = new PaymentMBWayDetailsProvider();

            var mbWayPayment = provider.GetByDocumentGuid(transaction.OriginDocumentGuid);
            if (mbWayPayment == null)
            {
                return Language.Translate(46077);
            }

            // Example: a payment of 50.00 with a document total of 60.00 stops here without
            // contacting the provider, while a total of exactly 50.00 passes.
            if (document.TotalAmount > mbWayPayment.Amount)
            {
                return Language.Translate(46089);
            }

            if (document.PaymentType.PaymentMechanism != "MW")
            {
                return Language.Translate(46077);
            }

            if (mbWayPayment.TransactionId != null)
            {
                // Refunds the document's TotalAmount, which may be less than the original payment,
                // using EmissionReason as the description.
                if (RefundPayment(mbWayPayment.TransactionId, document.TotalAmount, document.EmissionReason))
                {
                    return _successMWayResponse;
                }

                return Language.Translate(46076);
            }

            return Language.Translate(46077);
        }
    }
}
