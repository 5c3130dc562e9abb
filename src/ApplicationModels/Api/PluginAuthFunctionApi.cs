/*
 * Refit call that posts a ValidTokenRequest as JSON and reads the answer into ValidTokenResponse.
 */
using ApplicationModels.Models.PluginAuthFunction;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface PluginAuthFunctionApi
    {
        [Post("/v2/plugin/verify_token")]
        [Headers("Content-Type: application/json")]
        Task<ValidTokenResponse> verifyToken([Body] ValidTokenRequest request);
    }
}
