using RalnoRa.Entities.SMS;

namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// Reply to the API key request: the key this licence uses for every other call of the gateway.
    /// </summary>
    public class SmsGetApiResponse : SmsGatewayResponse
    {
        public string APIKey { get; set; }

        /// <summary>
        /// The gateway answered without an error and handed over a key.
        /// </summary>
        public bool Success => ErrorCode == (int)CreditErrorCodes.Success && !string.IsNullOrEmpty(APIKey);
    }
}
