/*
 * Refit interface for the signed-in user's profile, token, password, phone, email and client info.
 * Paths take userId through the user_id alias. Only the first four calls send a token, in the
 * Access-Token header. Phone and email changes are split into verify-code, captcha and update
 * calls on matching sub-paths; the order the server expects is not shown here.
 */
using ApplicationModels.Models.User;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface UserApi
    {
        /// <summary>
        /// The current token travels in the Access-Token header while the refresh request goes in
        /// the body.
        /// </summary>
        [Post("/v2/user/token/refresh")]
        [Headers("Content-Type: application/json")]
        Task<TokenRefreshResponse> postUserTokenRefresh([Body] TokenRefreshRequest request, [Header("Access-Token")] string token);

        [Get("/v2/user/{user_id}")]
        [Headers("Content-Type: application/json")]
        Task<UserInfoResponse> getUserInfo([AliasAs("user_id")] int userId, [Header("Access-Token")] string token);

        [Put("/v2/user/{user_id}")]
        [Headers("Content-Type: application/json")]
        Task<string> putUser([AliasAs("user_id")] int userId, [Body] UserRequest request, [Header("Access-Token")] string token);

        [Put("/v2/user/password/reset")]
        [Headers("Content-Type: application/json")]
        Task<string> putUserPasswordReset([Body] PasswordResetRequest request, [Header("Access-Token")] string token);

        [Post("/v2/user/{user_id}/phone/sms_verifycode")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserPhoneSmsVerifyCode([AliasAs("user_id")] int userId, [Body] SmsVerifyCodeRequest request);

        /// <summary>
        /// Unlike the verify-code call above, this one returns a typed captcha response rather than
        /// raw text.
        /// </summary>
        [Post("/v2/user/{user_id}/phone/sms_captcha")]
        [Headers("Content-Type: application/json")]
        Task<SmsCaptchaResponse> postUserPhoneSmsCaptcha([AliasAs("user_id")] int userId, [Body] SmsCaptchaRequest request);

        [Put("/v2/user/{user_id}/phone")]
        [Headers("Content-Type: application/json")]
        Task<string> putUserPhone([AliasAs("user_id")] int userId, [Body] UserPhoneRequest request);

        [Post("/v2/user/{user_id}/email_verifycode")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserEmailVerifyCode([AliasAs("user_id")] int userId, [Body] EmailVerifyCodeRequest request);

        [Post("/v2/user/{user_id}/email_captcha")]
        [Headers("Content-Type: application/json")]
        Task<EmailCaptchaResponse> postUserEmailCaptcha([AliasAs("user_id")] int userId, [Body] EmailCaptchaRequest request);

        [Put("/v2/user/{user_id}/email")]
        [Headers("Content-Type: application/json")]
        Task<string> putUserEmail([AliasAs("user_id")] int userId, [Body] UserEmailRequest request);

        /// <summary>
        /// The only call here with no Content-Type header attribute and no token.
        /// </summary>
        [Post("/v2/user/{user_id}/client_info")]
        Task<string> postUserClientInfo([AliasAs("user_id")] int userId, [Body] ClientInfoRequest request);
    }
}
