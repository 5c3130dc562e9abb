/*
 * Wraps a Refit client for the battery tools server and turns every call into a Result, so callers
 * get a result type and message instead of an exception. The constructor builds one HttpClient on
 * the base class's battery tools address, and all three lookups share it. Failures are sorted by
 * catch order. A server error becomes Error, or Unauthentificated when its body carries the
 * token-refresh code. A timeout becomes ConnectionProblem in the identify-code lookups. Anything
 * else becomes Error with the exception message.
 */
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Error;
using ApplicationModels.Models;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.StorageDto.Authentication;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Refit;
using Services.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Services
{
    /// <summary>
    /// Service for interacting with BLE tools-related APIs.
    /// </summary>
    public class BleToolsService : RestClientBase, IBleToolsService
    {
        #region consts

        /// <summary>
        /// Relative route template whose four placeholders take the model number, tools model
        /// number, brand and language.
        /// </summary>
        public const string ShowToolsWebList = "/v1/Home/ShowToolsList?modelNumber={modelNumber}&toolsModelNumber={toolsModelNumber}&brand={brand}&language={language}";

        #endregion consts

        private readonly BleToolsApi _bleToolsApi;

        /// <summary>
        /// Initializes a new instance of the <see cref="BleToolsService"/> class.
        /// </summary>
        /// <param name="userRepository">Repository for managing user-related data.</param>
        /// <param name="storage">Storage service for environment data.</param>
        public BleToolsService(IUserRepository userRepository, IEnvironmentStorage storage) : base(userRepository, storage)
        {
            // When the 60 second timeout runs out, HttpClient throws TaskCanceledException, which
            // the identify-code methods report as ConnectionProblem.
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(BaseBatteryToolsAddressApiServer),
                Timeout = TimeSpan.FromSeconds(60)
            };

            // Uses the base class's ApiSettings, as ConsentService does for its client.
            _bleToolsApi = RestService.For<BleToolsApi>(httpClient, ApiSettings);
        }

        /// <summary>
        /// Gets the list of tools for the battery model number
        /// </summary>
        /// <param name="batteryModelNumber">Model number of the battery</param>
        /// <param name="language">Language of the response</param>
        /// <param name="brand">POS brand name of the battery</param>
        /// <returns>List of ToolsInfoResponse</returns>
        public async Task<Result<List<ToolsInfoResponse>>> GetToolsImageList(string batteryModelNumber, string language, string brand)
        {
            try
            {
                var res = await _bleToolsApi.GetToolsImageList(batteryModelNumber, language, brand);

                // A null body is reported as Error with the fixed message "Error", not as NoData.
                return res is null ?
                    new Result<List<ToolsInfoResponse>>(ResultType.Error, "Error") :
                    new Result<List<ToolsInfoResponse>>(res);
            }
            catch (ApiException e)
            {
                // For a server error status, the response body text becomes the message, rather
                // than the exception message used in the other methods.
                return new Result<List<ToolsInfoResponse>>(ResultType.Error, e.Content);
            }
            catch (Exception e)
            {
                // This method has no separate timeout catch, so a TaskCanceledException ends here
                // as a plain Error.
                return new Result<List<ToolsInfoResponse>>(ResultType.Error, e.Message);
            }
        }

        public async Task<Result<DeviceIdentifyCodesResponse>> GetBatteryIdentifyCodeList()
        {
            try
            {
                var res = await _bleToolsApi.GetDeviceIdentifyCodes();

                // An empty list is reported as NoData, so a Success result here always holds at
                // least one code.
                if (res.list.Any())
                    return new Result<DeviceIdentifyCodesResponse>(res);
                else
                    return new Result<DeviceIdentifyCodesResponse>(ResultType.NoData, "No identify code found");
            }
            catch (ApiException e)
            {
                ErrorModel err = null;

                try
                {
                    // The body is parsed only to look for the token-refresh code. If it is not
                    // JSON or has no error object, the empty catch swallows the exception and
                    // control falls through to a plain Error.
                    err = JsonConvert.DeserializeObject<ErrorModel>(e.Content);

                    if (err.error.code == XLinkErrorCodes.ERROR_API_ACCESS_TOKEN_REFRESH)
                        return new Result<DeviceIdentifyCodesResponse>(ResultType.Unauthentificated, "Access token expired.");
                }
                catch { }

                // Uses the exception message, not the body, unlike GetToolsImageList.
                return new Result<DeviceIdentifyCodesResponse>(ResultType.Error, e.Message);
            }
            catch (TaskCanceledException)
            {
                return new Result<DeviceIdentifyCodesResponse>(ResultType.ConnectionProblem, AppLanguage.ConnectionProblems);
            }
            catch (Exception e)
            {
                return new Result<DeviceIdentifyCodesResponse>(ResultType.Error, e.Message);
            }
        }

        public async Task<Result<IdentifyCode>> GetOneBatteryIdentifyCode(string identifyCode)
        {
            try
            {
                var res = await _bleToolsApi.GetOneDeviceIdentifyCode(identifyCode);

                // A null body is reported as NoData rather than Error.
                if (res is not null)
                    return new Result<IdentifyCode>(res);
                else
                    return new Result<IdentifyCode>(ResultType.NoData, "No identify code found");
            }
            catch (ApiException e)
            {
                ErrorModel err = null;

                try
                {
                    err = JsonConvert.DeserializeObject<ErrorModel>(e.Content);

                    // This is the same token-expiry check as in GetBatteryIdentifyCodeList. Any
                    // other code, or an unparsable body, ends as Error below.
                    if (err.error.code == XLinkErrorCodes.ERROR_API_ACCESS_TOKEN_REFRESH)
                        return new Result<IdentifyCode>(ResultType.Unauthentificated, "Access token expired.");
                }
                catch { }

                return new Result<IdentifyCode>(ResultType.Error, e.Message);
            }
            catch (TaskCanceledException)
            {
                return new Result<IdentifyCode>(ResultType.ConnectionProblem, AppLanguage.ConnectionProblems);
            }
            catch (Exception e)
            {
                return new Result<IdentifyCode>(ResultType.Error, e.Message);
            }
        }
    }
}
