/*
 * Calls the Guita payment API through GuitaPaymentAPI. Each operation reads and decrypts the
 * stored token, builds JSON and Bearer headers and request options, and awaits a typed reply.
 * GetToken has to run before CreateHeaders is called without a token, because it fills the
 * _decryptedToken field that the header reads; TestGuitaConnection supplies its own token instead.
 * Checkout, payment and refund all POST their body to "/transactions", while GetPaymentStatus
 * waits, GETs the request by id and replaces its status reason code with a description and
 * message. Errors are logged; the LocationResponse calls return them in ErrorMessage, and
 * GetPaymentStatus rethrows them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalnoRa.Entities.Guita;
using RalnoRa.Utils;

namespace RalnoRa.Business.Guita
{
    public interface IApiManager
    {
        Task<LocationResponse> TestGuitaConnection(string token);
        Task<LocationResponse> CreateCheckout(GenerateCheckout checkoutRequest);
        Task<LocationResponse> GeneratePayment(GeneratePayment paymentRequest);
        Task<LocationResponse> GenerateRefundPayment(GenerateRefund refundRequest);
        Task<TransactionDataResponse> GetPaymentStatus(string paymentId);
    }

    /// <summary>
    /// Holds the last response in a field; each call starts a new one, so a call that fails or is
    /// skipped returns an empty response, with only its error message set.
    /// </summary>
    public class ApiManager : IApiManager
    {
        private readonly GuitaPaymentAPI _api = new GuitaPaymentAPI();
        /// <summary>
        /// Written by GetToken and read by CreateHeaders, so a header built without a token
        /// argument uses the last token decrypted.
        /// </summary>
        private string _decryptedToken;
        private LocationResponse _locationData = new LocationResponse();

        /// <summary>
        /// Returns the stored token decrypted with the licence number, or an empty string when none
        /// is stored; callers skip the request on empty. GuitaBusinessModel throws if the
        /// configuration cannot be loaded, and the callers' catch blocks handle that.
        /// </summary>
        private string GetToken()
        {
            GuitaBusinessModel guitaBusinessModel = new GuitaBusinessModel();
            if (guitaBusinessModel.UserIsLogged)
            {
                _decryptedToken = SimpleCrypt.Decrypt(guitaBusinessModel.Token, XDLicence.Number);
                return _decryptedToken;
            }
            return string.Empty;
        }

        public async Task<LocationResponse> CreateCheckout(GenerateCheckout checkoutRequest)
        {
            _locationData = new LocationResponse();
            try
            {
                // Without a token no request is sent and an empty response is returned.
                if (!string.IsNullOrEmpty(GetToken()))
                {
                    var headers = CreateHeaders();
                    var options = new RequestOptions
                    {
                        EndPoint = "/transactions",
                        Method = RestSharp.Method.POST,
                        Data = checkoutRequest
                    };

                    _locationData = await _api.ExecuteRequestAsync<LocationResponse>(options, headers);
                }
            }
            catch (System.Exception ex)
            {
                _locationData.ErrorMessage = ex.Message;
                Log.Write($"Error: {ex.Message}");
            }
            return _locationData;
        }

        public async Task<LocationResponse> GeneratePayment(GeneratePayment paymentRequest)
        {
            _locationData = new LocationResponse();
            try
            {
                if (!string.IsNullOrEmpty(GetToken()))
                {
                    var headers = CreateHeaders();
                    var options = new RequestOptions
                    {
                        EndPoint = "/transactions",
                        Method = RestSharp.Method.POST,
                        Data = paymentRequest
                    };

                    _locationData = await _api.ExecuteRequestAsync<LocationResponse>(options, headers);
                }
            }
            catch (System.Exception ex)
            {
                _locationData.ErrorMessage = ex.Message;
                Log.Write($"Error: {ex.Message}");
            }
            return _locationData;
        }

        public async Task<LocationResponse> GenerateRefundPayment(GenerateRefund refundRequest)
        {
            _locationData = new LocationResponse();
            try
            {
                if (!string.IsNullOrEmpty(GetToken()))
                {
                    var headers = CreateHeaders();
                    // Same endpoint and method as checkout and payment; only the body differs.
                    var options = new RequestOptions
                    {
                        EndPoint = "/transactions",
                        Method = RestSharp.Method.POST,
                        Data = refundRequest
                    };

                    _locationData = await _api.ExecuteRequestAsync<LocationResponse>(options, headers);
                }
            }
            catch (System.Exception ex)
            {
                _locationData.ErrorMessage = ex.Message;
                Log.Write($"Error: {ex.Message}");
            }
            return _locationData;
        }

        /// <summary>
        /// Unlike the other calls, it logs and rethrows exceptions. Without a stored token it
        /// returns an empty TransactionDataResponse with no error set.
        /// </summary>
        public async Task<TransactionDataResponse> GetPaymentStatus(string paymentId)
        {
            try
            {
                TransactionDataResponse transactionDataResponse = new TransactionDataResponse();
                DictionaryResponseTransaction dictionaryResponse = new DictionaryResponseTransaction();
                if (!string.IsNullOrEmpty(GetToken()))
                {
                    var headers = CreateHeaders();
                    var options = new RequestOptions
                    {
                        EndPoint = $"/requests/{paymentId}",
                        Method = RestSharp.Method.GET,
                        Data = new { }
                    };

                    // When a token is stored, every status query waits this fixed five seconds
                    // before the request is sent.
                    await Task.Delay(System.TimeSpan.FromSeconds(5));
                    TransactionData transactionData= await _api.ExecuteRequestAsync<TransactionData>(options, headers);
                    // An empty reason is looked up as "0".
                    string statusReason = string.IsNullOrEmpty(transactionData.StatusReason) ? "0" : transactionData.StatusReason;
                    // Turns the reason code into the description and message stored below.
                    dictionaryResponse.GetResponseForStatus(statusReason, out string description, out string message);

                    transactionDataResponse.Amount = transactionData.Amount;
                    transactionDataResponse.Id = transactionData.Id;
                    transactionDataResponse.Mobile = transactionData.Mobile;
                    transactionDataResponse.ParentTransactionId = transactionData.ParentTransactionId;
                    transactionDataResponse.Service = transactionData.Service;
                    transactionDataResponse.Status = transactionData.Status;
                    transactionDataResponse.StatusDateTime = transactionData.StatusDateTime;
                    transactionDataResponse.Type = transactionData.Type;
                    // StatusReason holds that lookup rather than the raw code.
                    transactionDataResponse.StatusReason = new DictionaryResponseTransaction.ResponseDetails { Description = description, Message = message };
                }
                return transactionDataResponse;
            }
            catch (System.Exception ex)
            {
                Log.Write($"Error: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Checks a caller-supplied token without reading the stored configuration: it posts an
        /// empty JSON object with that token in the header.
        /// </summary>
        public async Task<LocationResponse> TestGuitaConnection(string token)
        {
            _locationData = new LocationResponse();
            try
            {
                var headers = CreateHeaders(token);
                var options = new RequestOptions
                {
                    EndPoint = "/transactions",
                    Method = RestSharp.Method.POST,
                    Data = new { }
                };

                _locationData = await _api.ExecuteRequestAsync<LocationResponse>(options, headers);
            }
            catch (System.Exception ex)
            {
                _locationData.ErrorMessage = ex.Message;
                Log.Write($"Error: {ex.Message}");
            }
            return _locationData;
        }

        /// <summary>
        /// A null or empty token falls back to _decryptedToken; if GetToken has never found one,
        /// the header is just "Bearer ".
        /// </summary>
        private Dictionary<string, string> CreateHeaders(string token = null)
        {
            return new Dictionary<string, string>
                {
                    { "Content-Type", "application/json" },
                    { "Authorization", string.IsNullOrEmpty(token) ? "Bearer " + _decryptedToken : "Bearer " + token },
                    { "Accept", "application/json" }
                };
        }
    }
}
