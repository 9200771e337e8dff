/*
 * Holds a client id, secret key and token for one account.
 */
namespace RalnoRa.Entities.Guita
{
    // ReSharper disable once UnusedAutoPropertyAccessor.Global
    public class AccessAccount
    {
        public string SecretKey { get; set; }
        public string ClientId { get; set; }
        public string Token { get; set; }
    }
}
