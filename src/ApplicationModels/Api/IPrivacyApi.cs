/*
 * Refit calls for privacy configuration items and per-user privacy data under one app id. Each
 * takes the app id in the route and an Access-Token header. Item calls return
 * PrivacyConfigurationItemResponse. User data calls either return nothing or read into
 * UserPrivacyDataResponse.
 */
using ApplicationModels.Models.Privacy;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface IPrivacyApi
    {
        [Get("/v2/privacy/{app_id}/configuration/{privacy_id}")]
        [Headers("Content-Type: application/json")]
        Task<PrivacyConfigurationItemResponse> GetPrivacyConfigurationItem([AliasAs("app_id")] int appId, [AliasAs("privacy_id")] int privacyId, [Header("Access-Token")] string token);

        /// <summary>
        /// The token comes before the body here, which Refit ignores, because each argument's
        /// attribute alone decides where it goes.
        /// </summary>
        [Post("/v2/privacy/{app_id}/configuration")]
        [Headers("Content-Type: application/json")]
        Task<PrivacyConfigurationItemResponse> AddPrivacyConfigurationItem([AliasAs("app_id")] int appId, [Header("Access-Token")] string token, [Body] PrivacyConfigurationItemRequest request);

        [Put("/v2/privacy/{app_id}/configuration/{privacy_id}")]
        [Headers("Content-Type: application/json")]
        Task<PrivacyConfigurationItemResponse> UpdatePrivacyConfigurationItem([AliasAs("app_id")] int appId, [AliasAs("privacy_id")] int privacyId, [Header("Access-Token")] string token, [Body] PrivacyConfigurationItemRequest request);

        [Delete("/v2/privacy/{app_id}/configuration/{privacy_id}")]
        [Headers("Content-Type: application/json")]
        Task<PrivacyConfigurationItemResponse> DeletePrivacyConfigurationItem([AliasAs("app_id")] int appId, [AliasAs("privacy_id")] int privacyId, [Header("Access-Token")] string token);

        /// <summary>
        /// The list is read with POST because its filter travels in the
        /// PrivacyConfigurationItemListRequest body.
        /// </summary>
        [Post("/v2/privacy/{app_id}/configurations")]
        [Headers("Content-Type: application/json")]
        Task<PrivacyConfigurationItemListResponse> GetPrivacyConfigurationItemList([AliasAs("app_id")] int appId, [Header("Access-Token")] string token, [Body] PrivacyConfigurationItemListRequest request);

        /// <summary>
        /// Settings and data reports share the UserSettingConfigurationItemRequest body type and
        /// return a plain Task, so only the status reaches the caller.
        /// </summary>
        [Post("/v2/privacy/{app_id}/user/settings")]
        [Headers("Content-Type: application/json")]
        Task ConfigureUserSettingsPrivacy([AliasAs("app_id")] int appId, [Header("Access-Token")] string token, [Body] UserSettingConfigurationItemRequest request);

        [Post("/v2/privacy/{app_id}/user/data")]
        [Headers("Content-Type: application/json")]
        Task ReportUserPrivacyData([AliasAs("app_id")] int appId, [Header("Access-Token")] string token, [Body] UserSettingConfigurationItemRequest request);

        /// <summary>
        /// No user id in this route; the next method names the user explicitly through {user_id}.
        /// </summary>
        [Get("/v2/privacy/{app_id}/user/data")]
        [Headers("Content-Type: application/json")]
        Task<UserPrivacyDataResponse> GetUserPrivacyData([AliasAs("app_id")] int appId, [Header("Access-Token")] string token);

        [Get("/v2/privacy/{app_id}/user/{user_id}/data")]
        [Headers("Content-Type: application/json")]
        Task<UserPrivacyDataResponse> GetUserDate([AliasAs("app_id")] int appId, [AliasAs("user_id")] int userId, [Header("Access-Token")] string token);

        /// <summary>
        /// Deletion is a POST with a DeleteUserDataRequest body rather than an HTTP DELETE.
        /// </summary>
        [Post("/v2/privacy/{app_id}/user/data/delete")]
        [Headers("Content-Type: application/json")]
        Task DeleteUserData([AliasAs("app_id")] int appId, [Header("Access-Token")] string token, [Body] DeleteUserDataRequest request);
    }
}
