using RalnoRa.Entities.SMS;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// What the gateway's account replies (API key, payment references, password, sub-account,
    /// credit transfer) share: the result and error fields and the text of the error code.
    /// </summary>
    public abstract class SmsGatewayResponse : SmsBaseResponse
    {
        public override string Result { get; set; }

        public override int ErrorCode { get; set; }

        public override string ErrorDesc { get; set; }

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
