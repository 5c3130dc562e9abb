/*
 * Pairs the current user with a mower by serial number, either with a pairing code or a pin code,
 * and sets a device pin code. Each pairing first validates the serial number to learn the device
 * id, then posts a PairingRequest. HandlePairingResult then folds API return codes and failure
 * ResultTypes into one PairResult plus a localized message. Requests go to
 * BaseAddressApiServerLayer2 through per-call Refit proxies, and pairing and subscription use a
 * short-lived HttpClient with a 25-second timeout. Subscribing a serial number to a user is a
 * separate call that maps known error codes to messages.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationModels.Api;
using Services.RestClient;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Error;
using ApplicationModels.Models;
using ApplicationModels.Models.Device;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Refit;

namespace Services
{
    public class PairDeviceService : RestClientBase, IPairDeviceService
    {
        /// <summary>
        /// Used only to set the pin code; pairing itself talks to the API directly.
        /// </summary>
        private readonly IDeviceService _deviceService;

        public PairDeviceService(IUserRepository userRepo, IDeviceService deviceService, IEnvironmentStorage storage)
            : base(userRepo, storage)
        {
            _deviceService = deviceService;
        }

        /// <summary>
        /// Order matters: a serial number that fails validation returns InvalidSerialNumber, with
        /// the validation errors, before any pairing request is sent. On success the device id from
        /// validation is attached only when pairing ends as OK or ResidualFormerUpgrade, so callers
        /// should read DeviceId only in those two cases.
        /// </summary>
        public async System.Threading.Tasks.Task<PairingResult> HandlePairingAsync(string serialNumber, string pairingCode, int userId)
        {
            var validation = await ValidateSerialNumberAsync(serialNumber);
            if (validation.Type != ResultType.Ok)
            {
                return new PairingResult
                {
                    Result = PairResult.InvalidSerialNumber,
                    InnerErrors = validation.Errors.ToList(),
                    ErrorMessage = AppLanguage.ValidationFailed
                };
            }

            var deviceId = validation.Data.DeviceId;
            // Pairing-code requests send Type "1"; the pin-code path sends "2" to the same
            // endpoint.
            var pairReq = new PairingRequest { Sn = serialNumber, Code = pairingCode, Type = "1" };
            var pairResp = await PairingDeviceAsync(pairReq);
            var result = HandlePairingResult(pairResp);
            if (result.Result == PairResult.OK || result.Result == PairResult.ResidualFormerUpgrade)
            {
                result.DeviceId = deviceId;
            }
            return result;
        }
        
         /// <summary>
         /// Same flow as HandlePairingAsync but with the pin code and Type "2"; here DeviceId is
         /// set only for plain OK, so a ResidualFormerUpgrade outcome returns without a device id.
         /// </summary>
         public async System.Threading.Tasks.Task<PairingResult> HandleConnectByPinCodeAsync(string serialNumber, string pinCode, int userId)
        {
            var validation = await ValidateSerialNumberAsync(serialNumber);
            if (validation.Type != ResultType.Ok)
            {
                return new PairingResult
                {
                    Result = PairResult.InvalidSerialNumber,
                    InnerErrors = validation.Errors.ToList(),
                    ErrorMessage = AppLanguage.ValidationFailed
                };
            }

            var deviceId = validation.Data.DeviceId;
            var pairReq = new PairingRequest { Sn = serialNumber, Code = pinCode, Type = "2" };
            var pairResp = await PairingDeviceAsync(pairReq);
            var result = HandlePairingResult(pairResp);
            if (result.Result == PairResult.OK)
            {
                result.DeviceId = deviceId;
            }
            
            return result;
        }

        /// <summary>
        /// Converts the device service Result into a bool: any type other than Ok, including a
        /// timeout, yields false, so the cause is not passed on.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> HandleSetPinCodeAsync(int deviceId, string pinCode)
        {
             var res = await _deviceService.SetPinCodeAsync(deviceId, pinCode);
            if(res.Type != ResultType.Ok)
            {
                return false;
            }
            return true;
            
        }

        /// <summary>
        /// Builds the caller-facing outcome in two stages. A successful call is judged by
        /// ReturnCode and, for ReturnCode 0, by AuthenticationResult and PinCodeStatus; a failed
        /// call is judged by its ResultType. result and msg start as OK, so an Ok reply with null
        /// Data or an unlisted code is reported as success.
        /// </summary>
        private PairingResult HandlePairingResult(Result<PairingResponse> pairResp)
        {
            PairResult result = PairResult.OK;
            string msg = AppLanguage.OK;
            // Handle errors
            if (pairResp.Type == ResultType.Ok)
            {
                if (pairResp.Data != null)
                {
                    switch (pairResp.Data.ReturnCode)
                    {
                        case 0:
                            switch (pairResp.Data.AuthenticationResult)
                            {
                                case 0:
                                    // Example: ReturnCode 0, AuthenticationResult 0 and
                                    // PinCodeStatus 1 give ResidualFormerUpgrade.
                                    // HandlePairingAsync treats that like OK and attaches the
                                    // device id, while the pin-code path does not.
                                    if (pairResp.Data.PinCodeStatus == 1)
                                    {
                                        result = PairResult.ResidualFormerUpgrade;
                                    }
                                    else
                                        result = PairResult.OK;
                                    break;
                                case 1:
                                    result = PairResult.OK;
                                    break;
                                case 2:
                                    result = PairResult.UserCodeValidationFailed;
                                    msg = AppLanguage.UsedWrongPairingCode;
                                    break;
                                case 3:
                                    result = PairResult.DeviceNotReady;
                                    msg = AppLanguage.NotReadyToPair;
                                    break;
                            }
                            break;
                        case 1:
                            result = PairResult.UserCodeValidationFailed;
                            msg = AppLanguage.UsedWrongPairingCode;
                            break;
                        case 2:
                            result = PairResult.PairCallException;
                            msg = AppLanguage.PairFailedUnknown;
                            break;
                        case 3:
                            result = PairResult.NoDevice;
                            msg = AppLanguage.NotReadyToPair;
                            break;
                    }
                }
            }
            else
            {
                // Each failure ResultType produced by PairingDeviceAsync maps here; for instance,
                // a TaskCanceledException there becomes TimeOut and then CommandResponseError with
                // the endpoint message. A type not listed, such as PairedWithAnotherUser, throws
                // ArgumentOutOfRangeException to the caller.
                switch (pairResp.Type)
                {
                    case ResultType.PairingWhenChannel7:
                        result = PairResult.NoDevice;
                        msg = AppLanguage.PairingWhenChannel7;
                        break;
                    case ResultType.Ok:
                    case ResultType.Failed:
                        result = PairResult.PairCallException;
                        msg = AppLanguage.PairCallFailedUnknown;
                        break;
                    case ResultType.OverPairLimit:
                    case ResultType.PairCodeFail:
                        msg = AppLanguage.PairNotAllowed;
                        result = PairResult.PairNotAllowed;
                        break;
                    case ResultType.GeneralFail:
                    case ResultType.PairCallException:
                    case ResultType.GetTokenFailed:
                        msg = AppLanguage.PairErrorCommBackend;
                        result = PairResult.PairCommFail;
                        break;
                    case ResultType.TimeOut:
                        msg = AppLanguage.PairErrorEndPoint;
                        result = PairResult.CommandResponseError;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
         
            // Successful outcomes carry no message or inner errors; every other outcome carries
            // msg and a copy of the response errors, which may be null.
            if (result == PairResult.OK || result == PairResult.ResidualFormerUpgrade)
                return new PairingResult { Result = result };
            
            return new PairingResult
            {
                Result = result,
                ErrorMessage = msg,
                InnerErrors = pairResp.Errors?.ToList()
            };
        }

        /// <summary>
        /// Creates a Refit proxy from the base address string on each call and converts failures
        /// into a Result. An API error returns the raw response body as the message, unlike the
        /// other calls, which use the exception message.
        /// </summary>
        public async System.Threading.Tasks.Task<Result<SerialNumberResponse>> ValidateSerialNumberAsync(string serialNumber)
        {
            
            var api = RestService.For<DeviceApi>(BaseAddressApiServerLayer2, ApiSettings);
            try
            {
                var res = await api.GetSerialNumberValidation(serialNumber, GetAccessToken());
                return new Result<SerialNumberResponse>(res);
            }
            catch (ApiException ex)
            {
                return new Result<SerialNumberResponse>(ResultType.GeneralFail, ex.Content);
            }
            catch (TaskCanceledException)
            {
                return new Result<SerialNumberResponse>(ResultType.TimeOut, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<SerialNumberResponse>(ResultType.Failed, ex.Message);
            }
        }

        private async System.Threading.Tasks.Task<Result<PairingResponse>> PairingDeviceAsync(PairingRequest request)
        {
          
            try
            {
                // The client is disposed when the method returns, so the proxy built on it must
                // not escape this scope. The 25-second timeout is shorter than the 60 seconds used
                // by the other services.
                using var httpClient = new HttpClient
                {
                    BaseAddress = new Uri(BaseAddressApiServerLayer2),
                    Timeout = TimeSpan.FromSeconds(25),
                };
                var api = RestService.For<DeviceApi>(httpClient, ApiSettings);
                var res = await api.PairWithDevice(request, GetAccessToken());
                return new Result<PairingResponse>(res);
            }
            catch (ApiException e)
            {
                // Only three groups of error codes get specific results, and 4001102 is mapped to
                // PairingWhenChannel7. If the body cannot be parsed or holds another code, the
                // exception is swallowed and the generic GeneralFail below is returned.
                try
                {
                    var errModel = JsonConvert.DeserializeObject<ErrorModel>(e.Content);
                    if (errModel.error.code == 4001004) //pairing type does not exist
                    {
                        return new Result<PairingResponse>(ResultType.GeneralFail, AppLanguage.PairTypeUnknown);
                    }

                    if (errModel.error.code == 4001102)
                    {
                        return new Result<PairingResponse>(ResultType.PairingWhenChannel7, AppLanguage.PairingWhenChannel7);
                    }

                    if (errModel.error.code == 4001100 || errModel.error.code == 4001103) //wifi connecting, pairing in progress etc.
                    {
                        return new Result<PairingResponse>(ResultType.Failed, AppLanguage.NotReadyToPair);
                    }
                }
                catch
                {
                    //ignore
                }

                return new Result<PairingResponse>(ResultType.GeneralFail, e.Message);
            }
            catch (TimeoutException)
            {
                // HttpClient reports its own timeout as TaskCanceledException, which the next
                // handler takes; this branch covers a TimeoutException raised elsewhere in the
                // call.
                return new Result<PairingResponse>(ResultType.GeneralFail, AppLanguage.TimeOut);
            }
            catch (TaskCanceledException)
            {
                return new Result<PairingResponse>(ResultType.TimeOut, AppLanguage.ConnectionProblems);
            }
            catch (Exception e)
            {
                // Unexpected exceptions become PairCallException, which HandlePairingResult turns
                // into a backend communication failure.
                return new Result<PairingResponse>(ResultType.PairCallException, e.Message);
            }
        }

        /// <summary>
        /// Subscribes the given user to the device by serial number under
        /// ProductIdRoboticLawnMower1. A null reply counts as Failed, and known error codes map to
        /// fixed messages. An existing subscription is reported as PairedWithAnotherUser, and any
        /// other code returns the server's own message.
        /// </summary>
        public async System.Threading.Tasks.Task<Result<SerialNumberSubscribeResponse>> SubscribeDeviceBySerialNumberAsync(int userId, string serialNumber)
        {
            try
            {
                using var httpClient = new HttpClient
                {
                    BaseAddress = new Uri(BaseAddressApiServerLayer2),
                    Timeout = TimeSpan.FromSeconds(25),
                };
                var api = RestService.For<DeviceApi>(httpClient, ApiSettings);
                var sub = new SerialNumberSubscribeRequest { Product_Id = ProductIdRoboticLawnMower1, Sn = serialNumber };
                var res = await api.postSerialNumberSubscription(userId, sub, GetAccessToken());
                if (res != null)
                    return new Result<SerialNumberSubscribeResponse>(res);
                return new Result<SerialNumberSubscribeResponse>(ResultType.Failed, "Something went wrong");
            }
            catch (ApiException e)
            {
                // ReadError from RestClientBase supplies the ErrorModel whose code selects the
                // message below.
                var errModel = ReadError(e);
                if (errModel.error.code == XLinkErrorCodes.ERROR_API_PRODUCT_NOT_EXISTS) //no product with this id
                {
                    return new Result<SerialNumberSubscribeResponse>(ResultType.GeneralFail, "Product id doesn't exist");
                }

                if (errModel.error.code == XLinkErrorCodes.ERROR_API_DEVICE_NOT_EXISTS) //wrong sn
                {
                    return new Result<SerialNumberSubscribeResponse>(ResultType.GeneralFail, "Device does not exist.");
                }

                if (errModel.error.code == XLinkErrorCodes.ERROR_API_USER_HAS_SUBSCRIBE_DEVICE) //already subscribed
                {
                    return new Result<SerialNumberSubscribeResponse>(ResultType.PairedWithAnotherUser, "You already have subscribed to device.");
                }

                return new Result<SerialNumberSubscribeResponse>(ResultType.GeneralFail, errModel.error.msg);
            }
            catch (TaskCanceledException)
            {
                return new Result<SerialNumberSubscribeResponse>(ResultType.TimeOut, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<SerialNumberSubscribeResponse>(ResultType.Failed, ex.Message);
            }
        }
    }
}
