/*
 * Each operation comes twice: a plain method returning the result, and a WithHttpInfo form
 * returning an ApiResponse wrapper; for the void cancel call the wrapper holds object. Both
 * operations take the two authorization strings first.
 */
using RalnoRa.Service.Safe.Client;
using RalnoRa.Service.Safe.Model;

namespace RalnoRa.Service.Safe.Api
{
    public interface ISignatureAccountManagementServiceApi : IApiAccessor
    {
        void CancelCitizenAccountWithJWT(string sAFEAuthorization, string authorization, CancelCitizenAccountRequestDto cancelCitizenAccountRequestDto);

        ApiResponse<object> CancelCitizenAccountWithJWTWithHttpInfo(string sAFEAuthorization, string authorization, CancelCitizenAccountRequestDto cancelCitizenAccountRequestDto);

        UpdateTokenResponseDto UpdateToken(string sAFEAuthorization, string authorization, UpdateTokenRequestDto updateTokenRequestDto);

        ApiResponse<UpdateTokenResponseDto> UpdateTokenWithHttpInfo(string sAFEAuthorization, string authorization, UpdateTokenRequestDto updateTokenRequestDto);
    }
}
