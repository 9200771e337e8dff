using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using RalnoRa.Entities.SIBS;
using RalnoRa.Utils;

namespace RalnoRa.Business.SIBS
{
    /// <summary>
    /// MB WAY payments through the SIBS gateway with the stored gateway account: checkout, the
    /// payment request to the phone, its status, deleting an order, and cancel or refund through
    /// the back office. Each call needs the account's token; without it nothing is sent and an
    /// unsuccessful response says so.
    /// </summary>
    public class SIBSPaymentManager
    {
        private const string NotLoggedMessage = "No SIBS account is logged in.";

        private readonly SIBSPaymentAPI _api = new SIBSPaymentAPI();
        private readonly SIBSBusinessModel _account;

        public SIBSPaymentManager()
        {
            _account = new SIBSBusinessModel();
        }

        /// <summary>
        /// A merchant transaction id of at most 35 characters, unique per call: the terminal, the
        /// time to the millisecond and a random part, e.g. "T3-20240305143005123-9F2C41".
        /// </summary>
        public string GenerateMerchantTransactionId()
        {
            string random = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            string id = "T" + IniFile.Terminal + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + "-" + random;
            return id.Length > 35 ? id.Substring(id.Length - 35) : id;
        }

        /// <summary>
        /// Opens a checkout of the amount for the document; its data (RowKey, TransactionId,
        /// TransactionSignature) is what the later calls use.
        /// </summary>
        public async Task<TransactionResponseData> CreateCheckout(string merchantTransactionId, string documentIdentifier, decimal amount, string currency)
        {
            if (!_account.UserIsLogged)
            {
                return NotLogged<TransactionResponseData>();
            }

            var options = new SIBSRequestOptions
            {
                EndPoint = "/payments/checkout",
                Method = RestSharp.Method.POST,
                Data = new
                {
                    UserId = _account.UserId,
                    MerchantTransactionId = merchantTransactionId,
                    Description = documentIdentifier,
                    Amount = amount,
                    Currency = currency
                }
            };

            return await Execute(options);
        }

        /// <summary>
        /// Asks the customer's phone ("351#912345678") to pay the checkout's transaction.
        /// </summary>
        public async Task<TransactionResponseData> GenerateMBWAYPayment(string phoneNumber, string transactionId, string transactionSignature)
        {
            if (!_account.UserIsLogged)
            {
                return NotLogged<TransactionResponseData>();
            }

            var options = new SIBSRequestOptions
            {
                EndPoint = "/payments/" + Uri.EscapeDataString(transactionId ?? string.Empty) + "/mbway",
                Method = RestSharp.Method.POST,
                Data = new
                {
                    UserId = _account.UserId,
                    CustomerPhone = phoneNumber,
                    TransactionSignature = transactionSignature
                }
            };

            return await Execute(options);
        }

        /// <summary>
        /// The status of a checkout by its row key; forceStatusCheck makes the gateway ask SIBS
        /// again instead of answering from what it last heard.
        /// </summary>
        public async Task<TransactionResponseData> GetPaymentStatus(string rowKey, bool forceStatusCheck)
        {
            if (!_account.UserIsLogged)
            {
                return NotLogged<TransactionResponseData>();
            }

            var options = new SIBSRequestOptions
            {
                EndPoint = "/payments/" + Uri.EscapeDataString(rowKey ?? string.Empty) + "/status?force=" + (forceStatusCheck ? "true" : "false"),
                Method = RestSharp.Method.GET
            };

            return await Execute(options);
        }

        /// <summary>
        /// Deletes an order that was not paid; an order the gateway no longer knows counts as
        /// deleted.
        /// </summary>
        public async Task<TransactionResponseData> DeleteOrderPayment(string transactionId)
        {
            if (!_account.UserIsLogged)
            {
                return NotLogged<TransactionResponseData>();
            }

            var options = new SIBSRequestOptions
            {
                EndPoint = "/payments/" + Uri.EscapeDataString(transactionId ?? string.Empty),
                Method = RestSharp.Method.DELETE
            };

            try
            {
                var response = await _api.ExecuteDeletePaymentAsync<TransactionResponseData>(options, CreateHeaders());
                return response ?? new TransactionResponseData { Success = true };
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return new TransactionResponseData { Success = false, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// A back office operation ("CancellationPayment", "RefundPayment") of an amount of a
        /// paid transaction, on behalf of the licence user.
        /// </summary>
        public async Task<TransactionBackOfficeResponse> ExecutePaymentEndpointBackOffice(string operation, string user, string description, decimal amount, string currency, string transactionId)
        {
            if (!_account.UserIsLogged)
            {
                return NotLogged<TransactionBackOfficeResponse>();
            }

            var options = new SIBSRequestOptions
            {
                EndPoint = "/backoffice/" + Uri.EscapeDataString(operation ?? string.Empty),
                Method = RestSharp.Method.POST,
                Data = new
                {
                    UserId = _account.UserId,
                    User = user,
                    TransactionId = transactionId,
                    Description = description,
                    Amount = new { Value = amount, Currency = currency }
                }
            };

            try
            {
                var response = await _api.ExecuteRequestAsync<TransactionBackOfficeResponse>(options, CreateHeaders());
                return response ?? new TransactionBackOfficeResponse { Success = false, ErrorMessage = "Empty response." };
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return new TransactionBackOfficeResponse { Success = false, ErrorMessage = ex.Message };
            }
        }

        private async Task<TransactionResponseData> Execute(SIBSRequestOptions options)
        {
            try
            {
                var response = await _api.ExecuteRequestAsync<TransactionResponseData>(options, CreateHeaders());
                return response ?? new TransactionResponseData { Success = false, ErrorMessage = "Empty response." };
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return new TransactionResponseData { Success = false, ErrorMessage = ex.Message };
            }
        }

        private static T NotLogged<T>() where T : new()
        {
            Log.Write(NotLoggedMessage);
            var response = new T();
            if (response is TransactionResponseData data)
            {
                data.ErrorMessage = NotLoggedMessage;
            }
            else if (response is TransactionBackOfficeResponse backOffice)
            {
                backOffice.ErrorMessage = NotLoggedMessage;
            }
            return response;
        }

        private Dictionary<string, string> CreateHeaders()
        {
            return new Dictionary<string, string>
            {
                { "Content-Type", "application/json" },
                { "Authorization", "Bearer " + _account.Token },
                { "Accept", "application/json" }
            };
        }
    }
}
