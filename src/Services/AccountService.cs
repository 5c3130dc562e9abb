/*
 * Wraps the account endpoints of the user-auth REST API: registration, login, forgot password,
 * token refresh and SMS verification codes. Each call goes through the Refit client built once in
 * the constructor, except token refresh, which builds its own client. Most methods catch failures
 * and turn them into a Result carrying a ResultType and a user-facing message, often chosen by the
 * server's error code. Logout touches only the local user repository.
 */
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Error;
using ApplicationModels.Mapper;
using ApplicationModels.Models;
using ApplicationModels.Models.User;
using ApplicationModels.Models.UserAuth;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Refit;
using Services.ModelValidator;
using Services.RestClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TaskCanceledException = System.Threading.Tasks.TaskCanceledException;

namespace Services
{
	public class AccountService : RestClientBase, IAccountService
	{
		/// <summary>
		/// Stays null when the base address from the environment storage is empty; later calls then
		/// throw NullReferenceException, which each method's general catch (if it has one) turns
		/// into a failed Result.
		/// </summary>
		private readonly UserAuthApi _api;
		public AccountService(IUserRepository userRepository, IEnvironmentStorage storage) : base(userRepository, storage)
		{
			if (!string.IsNullOrEmpty(BaseAddressApiServer))
			{
				// Each instance owns its own HttpClient with a 30-second timeout; a timeout
				// surfaces as TaskCanceledException.
				_api = RestService.For<UserAuthApi>(new HttpClient() { BaseAddress = new Uri(BaseAddressApiServer), Timeout = TimeSpan.FromSeconds(30) }, ApiSettings);
			}
		}
		public async Task<Result<EmailRegisterResponse>> RegisterUserAsync(RegistrationDto user)
		{
			// Both checks run up front, but email is tested first, so when both are invalid only
			// the email errors are returned.
			var email = CredentialValidation.IsEmailValid(user.Email);
			var pass = CredentialValidation.IsPasswordValid(user.Password);

			if (!email.Data)
				return new Result<EmailRegisterResponse>(ResultType.ValidationError, email.Errors);

			if (!pass.Data)
				return new Result<EmailRegisterResponse>(ResultType.ValidationError, pass.Errors);

			Result<EmailRegisterResponse> result;

			try
			{
				var res = await _api.postEmailRegister(user.ToRequest(CompanyId));
				result = new Result<EmailRegisterResponse>(res);
			}
			catch (ApiException ex)
			{
				// ReadError builds the error model from the exception; only two server codes get
				// their own message here.
				var jsonError = ReadError(ex);

				if (jsonError.error.code == XLinkErrorCodes.ERROR_API_CORP_NOT_EXISTS)
					return new Result<EmailRegisterResponse>(ResultType.Error, AppLanguage.CompanyNotExist);

				if (jsonError.error.code == XLinkErrorCodes.ERROR_API_REGISTER_EMAIL_EXISTS)
					return new Result<EmailRegisterResponse>(ResultType.Error, AppLanguage.EmailAlreadyExist);

				// Any other API error code is reported as a connection problem rather than with
				// the server's message.
				return new Result<EmailRegisterResponse>(ResultType.Error, AppLanguage.ConnectionProblems);
			}
			catch (Exception ex)
			{
				// No TaskCanceledException catch here, so a request timeout lands in this branch
				// as ResultType.Unknown with the exception text.
				return new Result<EmailRegisterResponse>(ResultType.Unknown, ex.Message);
			}

			return result;
		}
		public async Task<Result<UserAuthResponse>> LoginAsync(UserAuthRequest login)
		{
			// Only the email format is checked before sending; the password goes to the server as
			// given.
			var email = CredentialValidation.IsEmailValid(login.email);

			if (!email.Data)
				return new Result<UserAuthResponse>(ResultType.ValidationError, email.Errors);

			try
			{
				var result = await _api.postUserAuth(login);
				return new Result<UserAuthResponse>(result);
			}
			catch (ApiException ex)
			{
				var jsonError = ReadError(ex);
				// Both this parameter-validation code and ERROR_API_ACCOUNT_PASSWORD_ERROR below
				// map to the same wrong-password message.
				if (jsonError.error.code == XLinkErrorCodes.ERROR_API_PARAM_VALID_ERROR)
				{
					return new Result<UserAuthResponse>(ResultType.Error, AppLanguage.WrongPassword);
				}
				if(jsonError.error.code == XLinkErrorCodes.ERROR_API_ACCOUNT_PASSWORD_RETRY_LIMIT)
				{
					return new Result<UserAuthResponse>(ResultType.Error, "Number of retries limit reached. Please wait before you try again or use forgot password link");
				}
				if (jsonError.error.code == XLinkErrorCodes.ERROR_API_ACCOUNT_VAILD_ERROR)
				{
					return new Result<UserAuthResponse>(ResultType.Error, "Account is not yet activated. Check your email.");
				}
				if (jsonError.error.code == XLinkErrorCodes.ERROR_API_CORP_NOT_EXISTS)
				{
					return new Result<UserAuthResponse>(ResultType.Error, AppLanguage.CompanyNotExist);
				}
				if (jsonError.error.code == XLinkErrorCodes.ERROR_API_ACCOUNT_PASSWORD_ERROR)
				{
					return new Result<UserAuthResponse>(ResultType.Error, AppLanguage.WrongPassword);
				}
				if (jsonError.error.code == XLinkErrorCodes.ERROR_API_USER_NOT_EXISTS)
				{
					return new Result<UserAuthResponse>(ResultType.Error, AppLanguage.UserNotExist);
				}

				// Unlike registration, an unrecognised API code here returns the raw exception
				// message.
				return new Result<UserAuthResponse>(ResultType.Error, ex.Message);
			}
			catch (TaskCanceledException)
			{
				// Request timeouts from the 30-second HttpClient land here and are reported as
				// ConnectionError.
				return new Result<UserAuthResponse>(ResultType.ConnectionError, AppLanguage.ConnectionProblems);
			}
			catch (Exception ex)
			{
				return new Result<UserAuthResponse>(ResultType.Error, ex.Message);
			}
		}
		/// <summary>
		/// Logout: wipes out the stored authorization
		/// </summary>
		public Task LogoutAsync()
		{
			// No server request is made; the returned task is already complete.
			_userRepository.Logout();
			return Task.CompletedTask;
		}
		private IEnumerable<string> GetErrors(AggregateException ae)
		{
			List<string> lst = new List<string>();
			foreach (Exception e in ae.InnerExceptions)
			{
				lst.Add(e.Message);
			}

			return lst;
		}

		/// <summary>
		/// Forgot password functionality
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Result<string>> UserForgotPassword(PasswordForgotRequest request)
		{
			try
			{
				var res = await _api.postUserPasswordForgot(request);
				return new Result<string>(res);
			}
			catch (ApiException)
			{
				// Every API error, whatever its code, is reported as a missing account.
				return new Result<string>(ResultType.Error, AppLanguage.AccountNotExist);
			}
			catch (TaskCanceledException)
			{
				return new Result<string>(ResultType.ConnectionError, AppLanguage.Error);
			}
			catch (Exception)
			{
				return new Result<string>(ResultType.Error, AppLanguage.Error);
			}
		}
		/// <summary>
		/// Get new Access Token using refresh and new Refresh Token
		/// </summary>
		/// <param name="request"></param>
		/// <param name="token"> Password Token is required</param>
		/// <returns></returns>
		public async Task<Result<TokenRefreshResponse>> GetRefreshToken(TokenRefreshRequest request, string token)
		{
			// Builds a separate UserApi client from the base address string on each call instead
			// of reusing _api; every failure becomes ApiError.
			var api = RestService.For<UserApi>(BaseAddressApiServer, ApiSettings);
			try
			{
				var result = await api.postUserTokenRefresh(request, token);
				return new Result<TokenRefreshResponse>(result);
			}
			catch(Exception ex)
			{
				return new Result<TokenRefreshResponse>(ResultType.ApiError, ex.Message);
			}
		}
		public async Task SendEmailVerificationAsync(string email)
		{
		}

		public async Task<string> SendSmsVerificationAsync(string mobilePhoneNo, string countryCode)
		{
			RegisterVerifyCodeRequest request = new RegisterVerifyCodeRequest();
			request.corpId = CompanyId;
			request.phoneZone = countryCode;
			request.phone = mobilePhoneNo;
			// No try/catch here: validation, network and null-client exceptions all reach the
			// caller.
			return await _api.postUserRegisterVerifyCode(request);
		}
	}
}
