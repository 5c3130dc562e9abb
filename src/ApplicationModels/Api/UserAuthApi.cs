/*
 * Refit interface for calls made before the user has a token: registration, login, password
 * recovery and code checks. No method takes an Access-Token header. Email and phone registration
 * both POST to the same user_register route and differ only in request and response types.
 */
using ApplicationModels.Models.UserAuth;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface UserAuthApi
    {
        /// <summary>
        /// Shares its route with postPhoneRegister, so the server must tell the two apart by the
        /// body alone.
        /// </summary>
        [Post("/v2/user_register")]
        [Headers("Content-Type: application/json")]
        Task<EmailRegisterResponse> postEmailRegister([Body] EmailRegisterRequest request);

        [Post("/v2/user_email_activate")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserEmailActivate([Body] EmailActivateRequest request);

        [Post("/v2/user_register/verifycode")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserRegisterVerifyCode([Body] RegisterVerifyCodeRequest request);

        [Post("/v2/user_register/captcha")]
        [Headers("Content-Type: application/json")]
        Task<RegisterCaptchaResponse> postUserRegisterCaptcha([Body] RegisterCaptchaRequest request);

        [Post("/v2/user_register")]
        [Headers("Content-Type: application/json")]
        Task<PhoneRegisterResponse> postPhoneRegister([Body] PhoneRegisterRequest request);

        /// <summary>
        /// Returns a typed auth response, unlike the string-returning password calls that follow.
        /// </summary>
        [Post("/v2/user_auth")]
        [Headers("Content-Type: application/json")]
        Task<UserAuthResponse> postUserAuth([Body] UserAuthRequest request);

        [Post("/v2/user/password/forgot")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserPasswordForgot([Body] PasswordForgotRequest request);

        [Post("/v2/user/password/captcha")]
        [Headers("Content-Type: application/json")]
        Task<PasswordCaptchaResponse> postUserPasswordCaptcha([Body] PasswordCaptchaRequest request);

        [Post("/v2/user/password/foundback")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserPasswordFoundBack([Body] PasswordFoundBackRequest request);

        [Post("/v2/user/verifycode/verify")]
        [Headers("Content-Type: application/json")]
        Task<VerifyCodeVerifyResponse> postUserVerifyCodeVerify([Body] VerifyCodeVerifyRequest request);

        /// <summary>
        /// The only GET here; it reads the user's public info by id without a body.
        /// </summary>
        [Get("/v2/user/{user_id}/open_info")]
        [Headers("Content-Type: application/json")]
        Task<UserOpenInfoResponse> getUserOpenInfo([AliasAs("user_id")] int userId);
    }
}
