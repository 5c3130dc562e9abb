/*
 * Account operations: register, log in and out, request a forgotten password, and send email or
 * SMS verification; token refresh comes from IBaseService.
 */
namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Models.UserAuth;
    using ApplicationModels.StorageDto;
    using ApplicationModels.Models.User;

    public interface IAccountService : IBaseService
    {
        Task<Result<EmailRegisterResponse>> RegisterUserAsync(RegistrationDto registration);

        Task<Result<UserAuthResponse>> LoginAsync(UserAuthRequest login);

        Task LogoutAsync();

        Task<Result<string>> UserForgotPassword(PasswordForgotRequest request);

        Task SendEmailVerificationAsync(string email);

        /// <summary>
        /// Returns a plain string, not a Result, unlike the register, login and forgot-password
        /// calls.
        /// </summary>
        Task<string> SendSmsVerificationAsync(string mobilePhoneNo, string countryCode);
    }
}
