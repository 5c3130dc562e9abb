/*
 * Base for the REST services. The constructor loads the current environment's server addresses and
 * app ids into protected fields, and derived services build Refit clients with the shared
 * Newtonsoft settings. GetAccessToken returns the stored token; when it is within two minutes of
 * expiry it first blocks on a refresh call and writes the new token data back to the user
 * repository. The HandleXlinkException overloads turn an API error body or code into a Result.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Models;
using ApplicationModels.Models.User;
using ApplicationModels.Enums;
using ApplicationModels.Error;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using ApplicationInterfaces.Repositories;
using Newtonsoft.Json;
using Refit;

namespace Services.RestClient
{
    public class RestClientBase
    {
        protected static readonly RefitSettings ApiSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        protected readonly IUserRepository _userRepository;

        protected string ProductIdRoboticLawnMower1;
        protected string ProductIdBluetooth;
        protected string CompanyId;
        protected string BaseAddressApiServer;
        protected string BaseBatteryToolsAddressApiServer;
        protected string BaseAddressApiServerLayer2;
        protected string AndroidId;
        protected string iOSId;
        protected int PrivacyAppId;

        public RestClientBase(IUserRepository userRepository, IEnvironmentStorage storage)
        {
            _userRepository = userRepository;
            // Read Env

            var env = storage.Get(_userRepository.CurrentEnvironment);
            // With no stored environment every address and id stays null or 0, so derived classes
            // must cope with a null base address.
            if (env != null)
            {
                ProductIdRoboticLawnMower1 = env.ProductIdRoboticLawnMower1;
                ProductIdBluetooth = env.ProductIdBluetooth;

                CompanyId = env.CompanyId;
                BaseAddressApiServer = env.BaseAddressApiServer;
                BaseBatteryToolsAddressApiServer = env.BaseBatteryToolsAddressApiServer;
                BaseAddressApiServerLayer2 = env.BaseAddressApiServerLayer2;
                AndroidId = env.AppIdAndroid;
                iOSId = env.AppIdiOS;
                PrivacyAppId = env.PrivacyAppId;
            }
        }

        protected int GetUserId()
        {
            return _userRepository.Uid;
        }

        protected string GetAccessToken()
        {
            // Returns null when no user is logged in.
            if (!_userRepository.IsLoggedIn()) return null;

            var token = _userRepository.AccessToken;

            // Expiry is LastLogin plus TokenTime seconds, and the token is reused while that lies
            // more than 120 s ahead. Example: with TokenTime 3600 and 3500 s since login, 100 s
            // are left, which is under 120, so a refresh runs.
            if (_userRepository.LastLogin.AddSeconds(_userRepository.TokenTime) > DateTime.Now.AddSeconds(120)) return token;
            var request = new TokenRefreshRequest { refreshToken = _userRepository.RefreshToken };

            // .Result blocks the caller until the refresh ends, for up to the 60 s client timeout.
            // Task.Run puts the refresh on the thread pool, so its continuation does not need the
            // blocked calling thread.
            var tokenResult = Task.Run(() => GetRefreshToken(request, token));
            // If the refresh fails, the old token is returned unchanged, even when it is near or
            // past expiry.
            if (tokenResult.Result.Type != ResultType.Ok) return token;

            _userRepository.AccessToken = tokenResult.Result.Data.accessToken;
            // int.Parse throws if expireIn is not an integer string, and that exception reaches
            // the caller.
            _userRepository.TokenTime = int.Parse(tokenResult.Result.Data.expireIn);
            _userRepository.LastLogin = DateTime.Now;
            _userRepository.RefreshToken = tokenResult.Result.Data.refreshToken;

            return tokenResult.Result.Data.accessToken;
        }


        private async Task<Result<TokenRefreshResponse>> GetRefreshToken(TokenRefreshRequest request, string token)
        {
            // A new HttpClient is made for each refresh. Any failure, including a timeout, becomes
            // a ParsingError carrying the exception message.
            var client = new HttpClient { BaseAddress = new Uri(BaseAddressApiServer), Timeout = new TimeSpan(0, 0, 60) };

            var api = RestService.For<UserApi>(client, ApiSettings);

            try
            {
                var res = await api.postUserTokenRefresh(request, token);
                return new Result<TokenRefreshResponse>(res);
            }
            catch (Exception ex)
            {
                return new Result<TokenRefreshResponse>(ResultType.ParsingError, ex.Message);
            }
        }


        protected Result<T> HandleXlinkException<T>(int errorCode)
        {
            // Only the network I/O code maps to a default Result<T>; every other code gets the
            // generic translated error as ValidationProblems.
            switch (errorCode)
            {
                case XLinkErrorCodes.ERROR_API_PARAM_NETIO_ERROR:
                    return new Result<T>();
                default:
                    return new Result<T>(ResultType.ValidationProblems, AppLanguage.Error);
            }
        }

        protected Result<T> HandleXlinkException<T>(ApiException ax)
        {

            var error = ReadError(ax);

            // A missing error object gives code 0, which then takes whichever branch 0 matches.
            var errorCode = error?.error.code ?? 0;

            return HandleXlinkException<T>(errorCode);

        }

        /// <summary>
        /// The error of a failed call; an empty one (code 0) if its body is empty or not the error JSON
        /// </summary>
        protected static ErrorModel ReadError(ApiException ax)
        {
            try
            {
                return JsonConvert.DeserializeObject<ErrorModel>(ax.Content) ?? new ErrorModel();
            }
            catch (Exception)
            {
                return new ErrorModel();
            }
        }
    }
}
