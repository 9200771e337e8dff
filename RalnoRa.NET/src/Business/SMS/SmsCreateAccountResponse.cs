namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// Reply to the creation of a sub-account on the gateway.
    /// </summary>
    public class SmsCreateAccountResponse : SmsGatewayResponse
    {
    }
}
