/*
 * Holds the tokens and details of a remote signing account. The JsonRequired attributes make
 * Newtonsoft deserialization throw when accessToken, refreshToken or accountExpirationDate is
 * missing. UpdateTokenExpirationDates reads the exp claim of both tokens without checking their
 * signatures and stores each as a DateTime.
 */
using System;
using System.Collections.Generic;
using JWT.Algorithms;
using JWT.Builder;
using Newtonsoft.Json;

namespace RalnoRa.Service.FA {
    public class SafeAccount {
        public Guid Identifier { get; set; }
        [JsonProperty("accessToken"),
         JsonRequired]
        public string AccessToken { get; set; }
        [JsonProperty("refreshToken"),
         JsonRequired]
        public string RefreshToken { get; set; }
        [JsonProperty("accountExpirationDate"),
        JsonRequired]
        public DateTime AccountExpirationDate { get; set; }
        [JsonProperty("oauthToken")]
        public Guid OauthToken { get; set; }

        public string CredentialId { get; set; }
        public IEnumerable<string> Certificates { get; set; }
        public DateTime AccessTokenExpirationDate { get; set; }
        public DateTime RefreshTokenExpirationDate { get; set; }
        public int SignatureLimit { get; set; }
        public string UserEmail { get; set; }

        /// <summary>
        /// Each new instance gets a fresh Identifier, and a JSON value for Identifier replaces it
        /// after construction.
        /// </summary>
        public SafeAccount() {
            Identifier = Guid.NewGuid();
        }

        public void UpdateTokenExpirationDates() {
            // Template for DeserializeAnonymousType: only exp is read, and a token without exp
            // leaves it at 0, which maps to the epoch itself.
            var defaultType = new { exp = 0L };

            var decodedAccessToken = JsonConvert.DeserializeAnonymousType(
                new JwtBuilder()
                    .DoNotVerifySignature()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .Decode(AccessToken), defaultType);

            // exp counts seconds from the Unix epoch, so an exp of 3600 gives one hour past
            // midnight of 1970-01-01; the result has DateTimeKind Unspecified.
            this.AccessTokenExpirationDate = new DateTime(1970, 1, 1).AddSeconds(decodedAccessToken.exp);

            var decodedRefreshToken = JsonConvert.DeserializeAnonymousType(
                new JwtBuilder()
                    .DoNotVerifySignature()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .Decode(RefreshToken), defaultType);

            this.RefreshTokenExpirationDate = new DateTime(1970, 1, 1).AddSeconds(decodedRefreshToken.exp);
        }
    }


}
