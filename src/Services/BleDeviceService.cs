/*
 * Calls the device REST API for Bluetooth devices: subscribe and unsubscribe a user, set the name
 * and serial number, read and write extended properties and geography, check for firmware
 * upgrades, upload and download warranty receipt photos, and write datapoints. Every call except
 * subscribe and unsubscribe uses the ProductIdBluetooth product id from the base class. Every call
 * also passes the access token from GetAccessToken. Each method catches its exceptions and returns
 * a Result. ApiException is usually reported with ResultType.Error; other exceptions are reported
 * with varying types, sometimes ValidationError or ConnectionError.
 */
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Error;
using ApplicationModels.Models;
using ApplicationModels.Models.Device;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Refit;
using Services.RestClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using ReturnCode = ApplicationModels.Enums.ReturnCode;

namespace Services
{
    public class BleDeviceService : RestClientBase, IBleDeviceService
    {
        private readonly DeviceApi _api;
        public BleDeviceService(IUserRepository userRepository, IEnvironmentStorage storage) : base(userRepository, storage)
        {
            // Unlike the other services, this client is built without checking that the base
            // address is set, and it uses a 15-second timeout.
            var httpClient = new System.Net.Http.HttpClient()
            { BaseAddress = new Uri(BaseAddressApiServer), Timeout = TimeSpan.FromSeconds(15) };
            _api = RestService.For<DeviceApi>(httpClient, ApiSettings);

        }
        public async Task<Result<string>> SubscribeBleDeviceAsync(int userId, string active_code, string mac, string product_id)
        {
            try
            {
                var request = new SubscribeBluetoothRequest
                {
                    activeCode = active_code,
                    mac = mac,
                    productId = product_id
                };
                var res = await _api.postUserSubscribeBluetooth(userId, request, GetAccessToken());
                // A null body from the server is treated as a failure with a fixed message.
                if (res != null) return new Result<string>(res);
                return new Result<string>(ApplicationModels.DataResult.ResultType.Error, "Error subscribe");
            }
            catch (ApiException apiEx)
            {
                // Only a missing-device code gets its own message; any other API error returns the
                // exception message.
                ErrorModel err = ReadError(apiEx);
                if (err.error.code == XLinkErrorCodes.ERROR_API_DEVICE_NOT_EXISTS)
                    return new Result<string>(ApplicationModels.DataResult.ResultType.Error, "Device Id doesn't exist");
                return new Result<string>(ApplicationModels.DataResult.ResultType.Error, apiEx.Message);
            }
            catch (Exception ex)
            {
                // Non-API failures such as timeouts are reported as ValidationError in this method
                // and in UnsubscribeDeviceAsync.
                return new Result<string>(ApplicationModels.DataResult.ResultType.ValidationError, ex.Message);
            }
        }
        public async Task<Result<string>> UnsubscribeDeviceAsync(int deviceId, int userId)
        {
            try
            {
                // The server request takes the device id as a string, so the int is converted
                // here.
                var request = new UnSubscribeRequest
                {
                    deviceId = deviceId.ToString()
                };
                var res = await _api.postUserUnSubscribe(userId, request, GetAccessToken());
                if (res != null) return new Result<string>(res);
                return new Result<string>(ApplicationModels.DataResult.ResultType.Error, "Error unsubscribe");
            }
            catch (ApiException apiEx)
            {
                ErrorModel err = ReadError(apiEx);
                if (err.error.code == XLinkErrorCodes.ERROR_API_DEVICE_NOT_EXISTS)
                    return new Result<string>(ApplicationModels.DataResult.ResultType.Error, "Device Id doesn't exist");
                return new Result<string>(ApplicationModels.DataResult.ResultType.Error, apiEx.Message);
            }
            catch (Exception ex)
            {
                return new Result<string>(ApplicationModels.DataResult.ResultType.ValidationError, ex.Message);
            }
        }

        public async Task<Result<ReturnCode>> SetDeviceModelNumber(int deviceId, string name, string sn)
        {
            try
            {
                var req = new DeviceRequest
                {
                    name = name,
                    sn = sn
                };
                var response = await _api.PutProductDeviceInfo(ProductIdBluetooth, deviceId, req, GetAccessToken());
                // Success is judged by the server echoing back the same name. A mismatch returns
                // ReturnCode.Error as the payload, built the same way as the Ok case, not as a
                // failed ResultType. A null response ends in the general catch and is reported as
                // ConnectionError.
                if (response.name == name)
                {
                    return new Result<ReturnCode>(ReturnCode.Ok);
                }
                else
                {
                    return new Result<ReturnCode>(ReturnCode.Error);
                }

            }
            catch (ApiException apiEx)
            {
                // Returns the raw response body of the failed request rather than the exception
                // message.
                return new Result<ReturnCode>(ResultType.Error, apiEx.Content);
            }
            catch (Exception ex)
            {
                return new Result<ReturnCode>(ResultType.ConnectionError, ex.Message);
            }

        }

        public async Task<Result<ReturnCode>> SetDeviceExtendAttribute(int deviceId, IDictionary<string, object> map)
        {
            try
            {

                // The response body is not inspected; any call that does not throw counts as Ok.
                var response = await _api.postProductDeviceProperty(ProductIdBluetooth, deviceId, map, GetAccessToken());
                return new Result<ReturnCode>(ReturnCode.Ok);

            }
            catch (ApiException apiEx)
            {
                return new Result<ReturnCode>(ResultType.Error, apiEx.Content);
            }
            catch (Exception ex)
            {
                return new Result<ReturnCode>(ResultType.ConnectionError, ex.Message);
            }
        }

        public async Task<Result<DeviceExtendResponse>> GetDeviceExtendAttribute(int deviceId)
        {
            try
            {
                var response = await _api.GetProductBleDeviceProperties(ProductIdBluetooth, deviceId, GetAccessToken());
                if (response != null)
                    return new Result<DeviceExtendResponse>(response);
                else
                    return new Result<DeviceExtendResponse>(ResultType.NotHandled, "No devices found");

            }
            catch (ApiException apiEx)
            {
                try
                {
                    // The body is parsed here in its own try so that an empty, malformed or
                    // code-less body is swallowed and the method falls back to the exception
                    // message below.
                    ErrorModel err = JsonConvert.DeserializeObject<ErrorModel>(apiEx.Content);
                    if (err.error.code == XLinkErrorCodes.ERROR_API_ACCESS_TOKEN_REFRESH)
                        return new Result<DeviceExtendResponse>(ResultType.Error, "Access token expired.");
                }
                catch(Exception e) { }
                return new Result<DeviceExtendResponse>(ResultType.Error, apiEx.Message);
            }
            catch (Exception ex)
            {
                return new Result<DeviceExtendResponse>(ResultType.ValidationError, ex.Message);
            }
        }

        public async Task<Result<Dictionary<string, string>>> SetWarrantyReceiptPhoto(string fileName, string photoType, System.IO.Stream imgStream)
        {
            try
            {
                Dictionary<string, object> paramDict = new Dictionary<string, object>();
                paramDict.Add("type", photoType);
                paramDict.Add("file_name", fileName);
                paramDict.Add("public_read", true);
                // The upload parameters are serialized to JSON, for example
                // {"type":"receipt","file_name":"a.jpg","public_read":true}, then Base64-encoded
                // into URL-safe form by swapping '+' for '-' and '/' for '_' and dropping '='
                // padding, so "ab+/==" becomes "ab-_".
                string paramDictJsonString = JsonConvert.SerializeObject(paramDict);

                //// 将 x-file-param 进行 Base64 编码
                var base64Str = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(paramDictJsonString)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
                var response = await _api.XFileUploadWarrantyReceipt(base64Str, imgStream, GetAccessToken());
                if (response != null)
                {
                    // The upload response is expected to be a JSON object and is parsed into a
                    // string dictionary; a body that does not parse ends in the general catch as
                    // an Error.
                    Dictionary<string, string> jsonDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);
                    return new Result<Dictionary<string, string>>(jsonDict);
                }
                else
                    return new Result<Dictionary<string, string>>(ResultType.Error, "Error");
            }
            catch (ApiException apiEx)
            {
                return new Result<Dictionary<string, string>>(ResultType.Error, apiEx.Message);
            }
            catch (Exception ex)
            {
                return new Result<Dictionary<string, string>>(ResultType.Error, ex.Message);
            }
        }

        public async Task<Result<System.IO.Stream>> GetWarrantyReceiptPhoto(string xfile_id)
        {
            try
            {
                var response = await _api.XFileDownloadWarrantyReceipt(xfile_id, GetAccessToken());

                if (response != null)
                {
                    // The downloaded stream is handed to the caller as the result data, not read
                    // here.
                    return new Result<System.IO.Stream>(ResultType.Success, response);
                }
                else
                    return new Result<System.IO.Stream>(ResultType.Error, "Error");
            }
            catch (ApiException apiEx)
            {
                return new Result<System.IO.Stream>(ResultType.Error, apiEx.Message);
            }
            catch (Exception ex)
            {
                return new Result<System.IO.Stream>(ResultType.Error, ex.Message);
            }
        }
        public async Task<Result<DeviceUpgradeCheckResponse>> GetUpgradeCheckAsync(int currentVersion, int type, string identifyStr, string deviceId)
        {
            try
            {
                var deviceUpgradeCheck = new DeviceUpgradeCheckRequest
                {

                    productId = ProductIdBluetooth,
                    Type = type.ToString(),
                    currentVersion = currentVersion.ToString(),
                    identify = identifyStr,
                };
                // The device id is sent as given while version and type are sent as strings built
                // from the int parameters.
                var res = await _api.GetUpgradeCheck(deviceId, deviceUpgradeCheck, GetAccessToken());
                if (res != null)
                {
                    return new Result<DeviceUpgradeCheckResponse>(res);
                }
                return new Result<DeviceUpgradeCheckResponse>(ResultType.Error, "Null is return!");
            }
            catch (ApiException ex)
            {
                // A failure whose body contains this server code is reported as Success, but it
                // carries the exception message and no DeviceUpgradeCheckResponse.
                if (!string.IsNullOrEmpty(ex.Content) && ex.Content.Contains("4041013"))
                {
					//hack: this package does not required upgrade 
					return new Result<DeviceUpgradeCheckResponse>(ResultType.Success, ex.Message);
				}
                return new Result<DeviceUpgradeCheckResponse>(ResultType.Error, ex.Message);
            }
            catch (Exception error)
            {
                return new Result<DeviceUpgradeCheckResponse>(ResultType.Error, error.Message);
            }
        }


        public async Task<Result<string>> SetDeviceGeography(int deviceId, DeviceGeographyRequest request)
        {
            try
            {
                // Non-null response text counts as success; a null response gets a fixed error
                // message.
                var res = await _api.PutProductDeviceGeography(ProductIdBluetooth, deviceId, request, GetAccessToken());
                if (res != null) return new Result<string>(res);
                return new Result<string>(ApplicationModels.DataResult.ResultType.Error, "Error SetDeviceGeography");
            }
            catch (ApiException apiEx)
            {
                return new Result<string>(ApplicationModels.DataResult.ResultType.Error, apiEx.Message);
            }
            catch (Exception ex)
            {
                return new Result<string>(ApplicationModels.DataResult.ResultType.ValidationError, ex.Message);
            }
        }

        public async Task<Result<DeviceGeographyResponse>> GetDeviceGeography(int deviceId)
        {
            try
              
            {
                // A null response is reported as an Error with a fixed message rather than as a
                // success with no data.
                var response = await _api.GetProductDeviceGeography(ProductIdBluetooth, deviceId, GetAccessToken());
                if (response != null)
                {
                    return new Result<DeviceGeographyResponse>(response);
                }

                return new Result<DeviceGeographyResponse>(ResultType.Error, "Null is return!");
            }
            catch (ApiException ex)
            {
                return new Result<DeviceGeographyResponse>(ResultType.Error, ex.Message);
            }
            catch (Exception error)
            {
                return new Result<DeviceGeographyResponse>(ResultType.Error, error.Message);
            }
            
        }

		public async Task<Result<string>> SetDeviceDatapoint(string content)
		{
			try
			{
				// The content string is sent unchanged and the response is wrapped without a null
				// check.
				var response = await _api.SetDatapointValues(ProductIdBluetooth, content, GetAccessToken());
				return new Result<string>(response);
			}
			catch (ApiException ex)
			{
				// As in the attribute setters, the failure returns the server's response body
				// instead of the exception message.
				return new Result<string>(ResultType.Error, ex.Content);
			}
			catch (Exception error)
			{
				return new Result<string>(ResultType.Error, error.Message);
			}
		}
	}
}
