namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// Reply to a transfer of a credit package to a sub-account.
    /// </summary>
    public class SmsTransferCreditsResponse : SmsGatewayResponse
    {
    }
}
