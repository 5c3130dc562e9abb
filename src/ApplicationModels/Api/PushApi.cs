/*
 * Refit interface for push registration: both calls POST a JSON body to a per-user path, filling
 * the user_id placeholder from userId and returning the raw response text.
 */
using ApplicationModels.Models.Push;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface PushApi
    {
        [Post("/v2/user/{user_id}/gcm_register")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserGcmRegister([AliasAs("user_id")] int userId, [Body] RegisterRequest request);

        [Post("/v2/user/{user_id}/gcm_unregister")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserGcmUnregister([AliasAs("user_id")] int userId, [Body] UnregisterRequest request);
    }
}
