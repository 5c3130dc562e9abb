/*
 * Refit call that posts an ApplyTokenRequest as JSON to obtain a plugin token; it takes no
 * Access-Token header.
 */
using ApplicationModels.Models.PluginAuth;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface PluginAuthApi
    {
        [Post("/v2/plugin/apply_token")]
        [Headers("Content-Type: application/json")]
        Task<ApplyTokenResponse> getApplyToken([Body] ApplyTokenRequest request);
    }
}
