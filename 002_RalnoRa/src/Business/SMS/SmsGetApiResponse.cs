using RalnoRa.Entities.SMS;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// Reply to the API key request: the key this licence uses for every other call of the gateway.
    /// </summary>
    public class SmsGetApiResponse : SmsBaseResponse
    {
        private string _result;
        private int _errorCode;
        private string _errorDesc;
        private string _apiKey;

        #region Properties

        public override string Result
        {
            get => _result;
            set => _result = value;
        }

        public override int ErrorCode
        {
            get => _errorCode;
            set => _errorCode = value;
        }

        public override string ErrorDesc
        {
            get => _errorDesc;
            set => _errorDesc = value;
        }

        public string APIKey
        {
            get => _apiKey;
            set => _apiKey = value;
        }

        /// <summary>
        /// The gateway answered without an error and handed over a key.
        /// </summary>
        public bool Success => ErrorCode == (int)CreditErrorCodes.Success && !string.IsNullOrEmpty(_apiKey);

        #endregion

        /// <summary>
        /// Turns the gateway's error code into localized text; a code the gateway does not send
        /// (SmsManager's own 14, 88, 90...) returns ErrorDesc as it is.
        /// </summary>
        public override string GetErrorMessage()
        {
            switch (ErrorCode)
            {
                case (int)CreditErrorCodes.Success:
                    return Language.Translate(38136);
                case (int)CreditErrorCodes.InvalidUserOrCompany:
                    return Language.Translate(38137);
                case (int)CreditErrorCodes.UnavailableService:
                    return Language.Translate(38144);
                case (int)CreditErrorCodes.Other:
                    return Language.Translate(38141);
                default:
                    return ErrorDesc;
            }
        }
    }
}
