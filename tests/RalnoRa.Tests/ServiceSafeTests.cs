using System;
using System.Linq;
using System.Threading.Tasks;
using RalnoRa.Service.FA;
using Stubs.AutenticacaoGov;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The SAFE signature account read from a signed-in citizen's attributes through the program's own
    /// Autenticacao.gov client, FAutenticacaoClient, against the stand-in stubs/AutenticacaoGov on the port the
    /// App.config names (the steps SafeConfigViewModel takes once the sign-in gave its access token).
    /// </summary>
    public class ServiceSafeTests
    {
        [Fact]
        public async Task TheAccountOfASignedInCitizenIsReadWithItsTokenDatesAndAnotherTokenGetsNoAttributes()
        {
            using (var service = new AutenticacaoGov("oauth-token", "12345678", "Ana", "Silva", "500000000", 47480))
            {
                service.Start();
                var client = new FAutenticacaoClient();

                Assert.Null(await client.GetAttributeManagerCredentials("another-token"));

                var credentials = await client.GetAttributeManagerCredentials("oauth-token");
                var attributes = await client.GetAttributes(credentials.Token, credentials.AuthenticationContext);
                Assert.Equal("12345678", attributes.Single(a => a.Name.EndsWith("/NIC")).Value);

                var account = client.ExtractSafeAccountFromAttributes(attributes);
                Assert.True(account.Success, account.GetErrorMessage());
                Assert.InRange(account.ResponseData.AccessTokenExpirationDate, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
                Assert.InRange(account.ResponseData.RefreshTokenExpirationDate, DateTime.UtcNow.AddDays(29.9), DateTime.UtcNow.AddDays(30.1));
                Assert.True(account.ResponseData.AccountExpirationDate > DateTime.UtcNow.AddDays(360));
            }
        }
    }
}
