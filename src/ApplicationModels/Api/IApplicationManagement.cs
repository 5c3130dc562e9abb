/*
 * Refit calls for the latest published app version, one route per platform, each taking an app id,
 * a corp id and a token.
 */
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface IApplicationManagement
    {
        /// <summary>
        /// appId fills {app_id}; corpId matches no placeholder, so Refit appends it as query
        /// parameter corp_id.
        /// </summary>
        [Get("/v2/plugin/app_android_apk/{app_id}/latest")]
        [Headers("Content-Type: application/json")]
        Task<LatestAppVersionResponse> GetLatestAndroidVersionInfo([AliasAs("app_id")] string appId, [AliasAs("corp_id")] string corpId, [Header("Access-Token")] string accessToken);

        [Get("/v2/plugin/app_ios_ipa/{app_id}/latest")]
        [Headers("Content-Type: application/json")]
        Task<LatestiOSAppVersionResponse> GetLatestiOSVersionInfo([AliasAs("app_id")] string appId, [AliasAs("corp_id")] string corpId, [Header("Access-Token")] string accessToken);
    }
}
