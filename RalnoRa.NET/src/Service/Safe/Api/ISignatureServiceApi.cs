/*
 * Signing operations in plain and WithHttpInfo pairs: the plain method returns the response DTO,
 * and the WithHttpInfo one wraps the same DTO type in ApiResponse. Every call except Info takes
 * the two authorization strings and a request DTO; Info takes none.
 */
using RalnoRa.Service.Safe.Client;
using RalnoRa.Service.Safe.Model;

namespace RalnoRa.Service.Safe.Api
{
    public interface ISignatureServiceApi : IApiAccessor
    {
        /// <summary>
        /// Credentials information and the credentials list use distinct request and response DTO
        /// types.
        /// </summary>
        CredentialsInfoResponseDto GetCredentialsInformation(string sAFEAuthorization, string authorization, CredentialsInfoRequestDto credentialsInfoRequestDto);

        ApiResponse<CredentialsInfoResponseDto> GetCredentialsInformationWithHttpInfo(string sAFEAuthorization, string authorization, CredentialsInfoRequestDto credentialsInfoRequestDto);

        CredentialsListResponseDto GetCredentialsList(string sAFEAuthorization, string authorization, CredentialsListRequestDto credentialsListRequestDto);

        ApiResponse<CredentialsListResponseDto> GetCredentialsListWithHttpInfo(string sAFEAuthorization, string authorization, CredentialsListRequestDto credentialsListRequestDto);

        /// <summary>
        /// The only operation without arguments, in both of its forms.
        /// </summary>
        InfoResponseDto Info();

        ApiResponse<InfoResponseDto> InfoWithHttpInfo();

        /// <summary>
        /// SignHash and SignHashAuthorization are separate calls, each with its own request and
        /// response DTO types.
        /// </summary>
        SignHashResponseDto SignHash(string sAFEAuthorization, string authorization, SignHashRequestDto signHashRequestDto);

        ApiResponse<SignHashResponseDto> SignHashWithHttpInfo(string sAFEAuthorization, string authorization, SignHashRequestDto signHashRequestDto);

        SignHashAuthorizationResponseDto SignHashAuthorization(string sAFEAuthorization, string authorization, SignHashAuthorizationRequestDto signHashAuthorizationRequestDto);

        ApiResponse<SignHashAuthorizationResponseDto> SignHashAuthorizationWithHttpInfo(string sAFEAuthorization, string authorization, SignHashAuthorizationRequestDto signHashAuthorizationRequestDto);
    }
}
