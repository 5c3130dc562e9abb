/*
 * Refit interface for signing in through a third party, with separate domestic and foreign routes
 * and typed responses.
 */
using ApplicationModels.Models.ThirdPartyAuth;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface ThirdPartyAuthApi
    {
        [Post("/v2/user_auth_third")]
        [Headers("Content-Type: application/json")]
        Task<AuthResponse> auth([Body] AuthRequest request);

        [Post("/v2/user_auth_third_foreign")]
        [Headers("Content-Type: application/json")]
        Task<AuthAbroadResponse> authAbroad([Body] AuthAbroadRequest request);
    }
}
