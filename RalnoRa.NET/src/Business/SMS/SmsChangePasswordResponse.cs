namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// Reply to a password change of the gateway account.
    /// </summary>
    public class SmsChangePasswordResponse : SmsGatewayResponse
    {
    }
}
