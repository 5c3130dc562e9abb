/*
 * Refit interface for linking third-party accounts to an existing user. Each call POSTs a JSON
 * request to a path built from userId through the user_id alias and yields the response body as a
 * plain string.
 */
using ApplicationModels.Models.ThirdParty;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface ThirdPartyApi
    {
        [Post("/v2/user/{user_id}/init_pwd")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserInitPwd([AliasAs("user_id")] int userId, [Body] InitPwdRequest request);

        [Post("/v2/user/{user_id}/bind_third")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserBindThird([AliasAs("user_id")] int userId, [Body] BindThirdRequest request);

        [Post("/v2/user/{user_id}/unbind_third")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserUnbindThird([AliasAs("user_id")] int userId, [Body] UnbindThirdRequest request);

        /// <summary>
        /// Same shape as postUserBindThird, but it posts to a separate foreign route with its own
        /// request type.
        /// </summary>
        [Post("/v2/user/{user_id}/bind_third_foreign")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserBindThirdForeign([AliasAs("user_id")] int userId, [Body] BindThirdForeignRequest request);
    }
}
