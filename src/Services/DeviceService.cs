/*
 * Provides the app's device layer for a cloud-connected mower. It combines REST calls through a
 * Refit proxy, used for subscriptions, names and stored properties, with hex command packets sent
 * to the device for on-device settings. Most device operations follow one path: build a packet
 * with PacketBuilder, send it as a single datapoint with SendCommandRawAsync, then produce a
 * result in one of two ways. Some map only the HTTP-level status through
 * CreateReturnCodeFromCommandResponse. Others read the device's reply from GetDeviceStatus,
 * usually through CheckAndDeliverResponse, which finds the parameter's datapoint, screens it with
 * CheckForNak and deserializes its "response" JSON. The security setters read the current level
 * mask first and write it back with one bit changed, and most failures come back as Result values
 * instead of thrown exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Error;
using ApplicationModels.Models;
using ApplicationModels.Models.Command;
using ApplicationModels.Models.Device;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Refit;
using Services.Helper;

namespace Services
{
    /// <summary>
    /// Uses the base class for the API base address, Refit settings, access token, product id and
    /// error reading; this class adds the device calls on top.
    /// </summary>
    public class DeviceService : RestClient.RestClientBase, IDeviceService
    {
        /// <summary>
        /// Refit-generated client that every REST call in this class goes through; it is built once
        /// in the constructor and shared by all methods.
        /// </summary>
        private readonly DeviceApi _api;
        /// <summary>
        /// Property key shared by GetRainSensorSetting, SetRainSensorSetting and
        /// DeleteRainSensorSetting, so all three read, write and remove the same stored device
        /// property.
        /// </summary>
        private const string IS_RAIN_SENSOR_ON = "is_rain_sensor_on";

        public DeviceService(IUserRepository userRepository, IEnvironmentStorage storage) : base(userRepository, storage)
        {
            // HttpClient raises TaskCanceledException when its 60 second timeout expires, and that
            // is why most methods below catch TaskCanceledException and report ConnectionProblems.
            HttpClient httpClient = new HttpClient()
            {
                BaseAddress = new Uri(BaseAddressApiServer),
                Timeout = TimeSpan.FromSeconds(60)
            };
            // Refit builds the DeviceApi implementation over this client, so every request uses
            // the same base address, timeout and ApiSettings serializer configuration.
            _api = RestService.For<DeviceApi>(httpClient, ApiSettings);
        }

        public async Task<Result<DeviceInfo>> GetDeviceSubscribedInfo(int userId, int deviceId)
        {
            try
            {
                // Unlike the other API calls in this class, this request passes no access token
                // argument.
                DeviceInfo res = await _api.getDeviceSubscribedInfo(userId, deviceId);

                return new Result<DeviceInfo>(res);
            }
            catch (ApiException ex)
            {
                // Refit API errors and all other exceptions both become ExceptionError carrying
                // the exception message, so callers cannot tell them apart by type.
                return new Result<DeviceInfo>(ResultType.ExceptionError, ex.Message);
            }
            catch (TaskCanceledException)
            {
                return new Result<DeviceInfo>(ResultType.ServerError, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<DeviceInfo>(ResultType.ExceptionError, ex.Message);
            }
        }

        public async Task<Result<SubscribeDevicesResponse>> GetUserSubscribeDevices(int userid,
            IDictionary<string, object> map)
        {
            try
            {
                // A null map is replaced by an empty one so that the version entry can always be
                // added. A map passed in by the caller is changed in place, and Dictionary.Add
                // throws if it already holds "version"; that exception ends up in the general
                // catch as ExceptionError.
                map = map ?? new Dictionary<string, object>();
                map.Add("version", 0);
                SubscribeDevicesResponse res = await _api.getUserSubscribeDevices(userid, map, GetAccessToken());

                // An empty device list is reported as NotFound rather than as Ok with no items. A
                // null list would throw inside Any and land in the general catch as
                // ExceptionError.
                if (res.list.Any())
                    return new Result<SubscribeDevicesResponse>(res);

                return new Result<SubscribeDevicesResponse>(ResultType.NotFound, "No devices found");
            }
            catch (ApiException ex)
            {
                // The error body is parsed only to pick the message. Any parse failure is
                // swallowed, and the code falls through to the generic token-expired result below.
                try
                {
                    ErrorModel err = JsonConvert.DeserializeObject<ErrorModel>(ex.Content);
                    if (err.error.code == XLinkErrorCodes.ERROR_API_ACCESS_TOKEN_REFRESH)
                        return new Result<SubscribeDevicesResponse>(ResultType.TokenExpired,
                            "Access token expired.");
                }
                catch
                {
                }

                // Every ApiException from this call ends as TokenExpired; only the message
                // differs, fixed text for the refresh error code and the exception's own message
                // otherwise.
                return new Result<SubscribeDevicesResponse>(ResultType.TokenExpired, ex.Message);
            }
            catch (TaskCanceledException)
            {
                return new Result<SubscribeDevicesResponse>(ResultType.ServerError, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<SubscribeDevicesResponse>(ResultType.ExceptionError, ex.Message);
            }
        }

        /// <summary>
        /// Wraps a hex packet in a single datapoint and posts it for the device. The index defaults
        /// to 0; only SetClockAsync and GetClockAsync pass 1. The returned CommandResponse reflects
        /// acceptance of the HTTP request. The device's actual reply is read afterwards by the
        /// callers through GetDeviceStatus.
        /// </summary>
        public async Task<Result<CommandResponse>> SendCommandRawAsync(int devId, string hexData, int index = 0)
        {
            // The request always carries exactly one datapoint, so each call sends a single
            // packet.
            CommandDatapoint dp = new CommandDatapoint()
            {
                Index = index,
                Value = hexData
            };
            CommandRequest req = new CommandRequest()
            {
                Datapoint = new List<CommandDatapoint>() { dp }
            };

            try
            {
                CommandResponse res = await _api.SendCommand(devId, req, GetAccessToken());
                return new Result<CommandResponse>(res);
            }
            catch (ApiException ex)
            {
                // ReadError comes from the base class; the code below reads err.error.code and
                // err.error.msg from whatever it returns.
                ErrorModel err = ReadError(ex);
                // This one error code is singled out and reported as ServerError with a
                // device-not-connected message, and every other API error becomes TokenExpired.
                if (err.error.code == 4001054)
                {
                    return new Result<CommandResponse>(ResultType.ServerError, "Device is not connected");
                }

                // Code and message are joined with no separator: code 123 with message "bad" gives
                // "ERROR:123bad".
                return new Result<CommandResponse>(ResultType.TokenExpired, "ERROR:" + err.error.code + err.error.msg);
            }
            catch (TaskCanceledException)
            {
                return new Result<CommandResponse>(ResultType.ServerError, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<CommandResponse>(ResultType.ExceptionError, ex.Message);
            }
        }

        public async Task<Result<DeviceStatusResponse>> GetDeviceStatus(int deviceId)
        {
            try
            {
                // Queries status for the fixed product id from the base class.
                // CheckAndDeliverResponse, GetAllWeekTimersAsync and GetFrostSensorSetting read
                // command replies from this status, so it is the second half of every command that
                // returns device data.
                DeviceStatusResponse res =
                    await _api.GetDeviceStatus(ProductIdRoboticLawnMower1, deviceId, GetAccessToken());
                return new Result<DeviceStatusResponse>(res);
            }
            catch (ApiException ex)
            {
                // API errors and general exceptions both map to TokenExpired here. Only a timeout
                // is reported differently, as ServerError.
                return new Result<DeviceStatusResponse>(ResultType.TokenExpired, ex.Message);
            }
            catch (TaskCanceledException)
            {
                return new Result<DeviceStatusResponse>(ResultType.ServerError, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<DeviceStatusResponse>(ResultType.TokenExpired, ex.Message);
            }
        }

        /// <summary>
        /// Parses the string as a JSON object, takes its "response" property and deserializes that
        /// property into T. Invalid JSON, a missing property (null token, so ToString throws) or a
        /// failed deserialization all return default(T), which is null for reference types; callers
        /// test for null to detect a bad reply.
        /// </summary>
        public T MapResponseToStatus<T>(string response)
        {
            try
            {
                JToken res = JObject.Parse(response)["response"];

                return JsonConvert.DeserializeObject<T>(res.ToString());
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Mirror of MapResponseToStatus that reads the "request" property instead. It follows the
        /// same rule: any failure yields default(T).
        /// </summary>
        public T MapRequestToStatus<T>(string request)
        {
            try
            {
                JToken res = JObject.Parse(request)["request"];

                return JsonConvert.DeserializeObject<T>(res.ToString());
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public async Task<Result<GetCorridorWidthResponse>> GetCorridorWidthAsync(int deviceId)
        {
            // The GetCorridorWidth packet carries no arguments. The width itself comes from the
            // device's reply datapoint, read once the command has been accepted.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetCorridorWidth);
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);

            if (res.Type == ResultType.Ok)
            {
                return await CheckAndDeliverResponse<GetCorridorWidthResponse>(XlinkParameter.GetCorridorWidth,
                    deviceId);
            }

            // A failed send passes its type and errors through unchanged, so a timeout shows up
            // here as ServerError.
            return new Result<GetCorridorWidthResponse>(res.Type, res.Errors);
        }


        /// <summary>
        /// Turns a command send result into a ReturnCode using only the HTTP-level outcome, not the
        /// device's reply datapoint. When Data is present, status 200 becomes ReturnCode.Ok and any
        /// other status is cast directly. When Data is absent, the ResultType picks the code: for
        /// example, a timed-out send (ServerError) gives ReturnCode.ServerError.
        /// </summary>
        private Result<ReturnCode> CreateReturnCodeFromCommandResponse(Result<CommandResponse> response)
        {
            // Type and errors are copied first, so the output keeps the original failure type even
            // after a ReturnCode has been filled in.
            Result<ReturnCode> output = new Result<ReturnCode>(response.Type, response.Errors);
            if (response.Data != null)
            {
                if (response.Data.Status == 200)
                    output.Data = ReturnCode.Ok;
                else
                    output.Data = (ReturnCode) response.Data.Status;
            }
            else
            {
                // Only the eight ResultType values listed here are handled. Any other type, such
                // as the Cmd_NAK values produced by CheckForNak, reaches the default branch and
                // throws ArgumentOutOfRangeException.
                switch (output.Type)
                {
                    case ResultType.Ok:
                        output.Data = ReturnCode.Ok;
                        break;
                    case ResultType.TokenExpired:
                        output.Data = ReturnCode.ActionFailed;
                        break;
                    case ResultType.ExceptionError:
                        output.Data = ReturnCode.ServerError;
                        break;
                    // Unauthorized and Forbidden both map to the pin-code error, so callers treat
                    // an access failure as a wrong pin.
                    case ResultType.Unauthorized:
                        output.Data = ReturnCode.SetSettingPinCodeError;
                        break;
                    case ResultType.Forbidden:
                        output.Data = ReturnCode.SetSettingPinCodeError;
                        break;
                    case ResultType.BadRequest:
                        output.Data = ReturnCode.ActionFailed;
                        break;
                    case ResultType.NotFound:
                        output.Data = ReturnCode.NotFound;
                        break;
                    case ResultType.ServerError:
                        output.Data = ReturnCode.ServerError;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return output;
        }

        public async Task<Result<ReturnCode>> StartMowerAsync(int deviceId, ushort minutesOverrideTimer = 0,
            ushort pin = 0)
        {
            // The override timer and the pin are packed as two ushort arguments in that order,
            // after the StartMowerCommand parameter.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.StartMowerCommand,
                minutesOverrideTimer, pin);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            if (response.Type == ResultType.Ok)
            {
                // Reads the device's own answer to the start command; this result, not the HTTP
                // status, decides the returned code.
                Result<ReturnResponseBase> r = await CheckAndDeliverResponse<ReturnResponseBase>(XlinkParameter.StartMowerCommand, deviceId);

                if (r.Type == ResultType.Ok)
                {
                    // The reply's numeric ReturnCode is cast straight to the enum, so an unlisted
                    // value gives an unnamed enum value instead of an error.
                    return new Result<ReturnCode>((ReturnCode)r.Data.ReturnCode);
                }
                else
                {
                    return new Result<ReturnCode>(r.Type, r.Errors);
                }
            }
            else
            {
                return new Result<ReturnCode>(response.Type, response.Errors);
            }
        }

        public async Task<Result<ReturnCode>> StopMowerAsync(int deviceId)
        {
            // The stop command takes one ushort argument, always sent as 0. The result reflects
            // only the HTTP send, not a device reply.
            string packet =
                new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.StopMowerCommand, (ushort) 0);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            return CreateReturnCodeFromCommandResponse(response);
        }

        public async Task<Result<ReturnCode>> ParkMowerAsync(int deviceId, ushort minutesParkTime)
        {
            // A park time of 0 is replaced by 65534 before packing, so the device never receives 0
            // from this method.
            if (minutesParkTime == 0)
                minutesParkTime = 65534;
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.ParkMowerCommand,
                minutesParkTime);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            return CreateReturnCodeFromCommandResponse(response);
        }


        public async Task<Result<WeekTimers>> GetAllWeekTimersAsync(int deviceId)
        {
            string packet =
                new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetAllWeekTimer);
            // The send must succeed before the status is read, because the timers come from the
            // device's reply datapoint and not from the send response.
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);

            if (res.Type == ResultType.Ok)
            {
                Result<DeviceStatusResponse> response = await GetDeviceStatus(deviceId);

                if (response.Type == ResultType.Ok)
                {
                    // The datapoint is looked up by the parameter's index as a string key. This
                    // path skips CheckAndDeliverResponse, so no NAK check runs on the reply.
                    if (response.Data.Datapoints.TryGetValue(
                        ParameterIndexMap.GetIndexForParameter(XlinkParameter.GetAllWeekTimer).ToString(), out var dp))
                    {
                        var point = MapResponseToStatus<GetAllWeekTimerResponse>(dp.Value);

                        if (point != null)
                        {
                            WeekTimers weekTimer = MapWeekTimerResponse(point);
                            return new Result<WeekTimers>(weekTimer);
                        }
                    }

                    // Reached when the datapoint is missing or its "response" JSON cannot be
                    // deserialized; both cases report the same BadRequest text.
                    return new Result<WeekTimers>(ResultType.BadRequest, "Response was in unexpected format");
                }

                return new Result<WeekTimers>(response.Type, response.Errors);
            }

            return new Result<WeekTimers>(res.Type, res.Errors);
        }

        /// <summary>
        /// Copies the fourteen flat reply fields, two timers for each day from Monday to Sunday,
        /// into WeekTimers. Only a timer mode of exactly 1 counts as enabled. The byte and ushort
        /// casts keep only the low bits in an unchecked context: a start hour of 300 would become
        /// 44.
        /// </summary>
        private WeekTimers MapWeekTimerResponse(GetAllWeekTimerResponse response)
        {
            WeekTimers timers = new WeekTimers();

            timers.Monday1 = new WeekTimer()
            {
                IsEnabled = response.monday_timer_1_timer_mode == 1,
                StartHour = (byte) response.monday_timer_1_start_time_hour,
                StartMinute = (byte) response.monday_timer_1_start_time_minute,
                LengthMinutes = (ushort) response.monday_timer_1_length_minutes
            };

            timers.Monday2 = new WeekTimer()
            {
                IsEnabled = response.monday_timer_2_timer_mode == 1,
                StartHour = (byte) response.monday_timer_2_start_time_hour,
                StartMinute = (byte) response.monday_timer_2_start_time_minute,
                LengthMinutes = (ushort) response.monday_timer_2_length_minutes
            };

            timers.Tuesday1 = new WeekTimer()
            {
                IsEnabled = response.tuesday_timer_1_timer_mode == 1,
                StartHour = (byte) response.tuesday_timer_1_start_time_hour,
                StartMinute = (byte) response.tuesday_timer_1_start_time_minute,
                LengthMinutes = (ushort) response.tuesday_timer_1_length_minutes
            };

            timers.Tuesday2 = new WeekTimer()
            {
                IsEnabled = response.tuesday_timer_2_timer_mode == 1,
                StartHour = (byte) response.tuesday_timer_2_start_time_hour,
                StartMinute = (byte) response.tuesday_timer_2_start_time_minute,
                LengthMinutes = (ushort) response.tuesday_timer_2_length_minutes
            };


            timers.Wednesday1 = new WeekTimer()
            {
                IsEnabled = response.wednesday_timer_1_timer_mode == 1,
                StartHour = (byte) response.wednesday_timer_1_start_time_hour,
                StartMinute = (byte) response.wednesday_timer_1_start_time_minute,
                LengthMinutes = (ushort) response.wednesday_timer_1_length_minutes
            };

            timers.Wednesday2 = new WeekTimer()
            {
                IsEnabled = response.wednesday_timer_2_timer_mode == 1,
                StartHour = (byte) response.wednesday_timer_2_start_time_hour,
                StartMinute = (byte) response.wednesday_timer_2_start_time_minute,
                LengthMinutes = (ushort) response.wednesday_timer_2_length_minutes
            };


            timers.Thursday1 = new WeekTimer()
            {
                IsEnabled = response.thursday_timer_1_timer_mode == 1,
                StartHour = (byte) response.thursday_timer_1_start_time_hour,
                StartMinute = (byte) response.thursday_timer_1_start_time_minute,
                LengthMinutes = (ushort) response.thursday_timer_1_length_minutes
            };

            timers.Thursday2 = new WeekTimer()
            {
                IsEnabled = response.thursday_timer_2_timer_mode == 1,
                StartHour = (byte) response.thursday_timer_2_start_time_hour,
                StartMinute = (byte) response.thursday_timer_2_start_time_minute,
                LengthMinutes = (ushort) response.thursday_timer_2_length_minutes
            };


            timers.Friday1 = new WeekTimer()
            {
                IsEnabled = response.friday_timer_1_timer_mode == 1,
                StartHour = (byte) response.friday_timer_1_start_time_hour,
                StartMinute = (byte) response.friday_timer_1_start_time_minute,
                LengthMinutes = (ushort) response.friday_timer_1_length_minutes
            };

            timers.Friday2 = new WeekTimer()
            {
                IsEnabled = response.friday_timer_2_timer_mode == 1,
                StartHour = (byte) response.friday_timer_2_start_time_hour,
                StartMinute = (byte) response.friday_timer_2_start_time_minute,
                LengthMinutes = (ushort) response.friday_timer_2_length_minutes
            };


            timers.Saturday1 = new WeekTimer()
            {
                IsEnabled = response.saturday_timer_1_timer_mode == 1,
                StartHour = (byte) response.saturday_timer_1_start_time_hour,
                StartMinute = (byte) response.saturday_timer_1_start_time_minute,
                LengthMinutes = (ushort) response.saturday_timer_1_length_minutes
            };

            timers.Saturday2 = new WeekTimer()
            {
                IsEnabled = response.saturday_timer_2_timer_mode == 1,
                StartHour = (byte) response.saturday_timer_2_start_time_hour,
                StartMinute = (byte) response.saturday_timer_2_start_time_minute,
                LengthMinutes = (ushort) response.saturday_timer_2_length_minutes
            };


            timers.Sunday1 = new WeekTimer()
            {
                IsEnabled = response.sunday_timer_1_timer_mode == 1,
                StartHour = (byte) response.sunday_timer_1_start_time_hour,
                StartMinute = (byte) response.sunday_timer_1_start_time_minute,
                LengthMinutes = (ushort) response.sunday_timer_1_length_minutes
            };

            timers.Sunday2 = new WeekTimer()
            {
                IsEnabled = response.sunday_timer_2_timer_mode == 1,
                StartHour = (byte) response.sunday_timer_2_start_time_hour,
                StartMinute = (byte) response.sunday_timer_2_start_time_minute,
                LengthMinutes = (ushort) response.sunday_timer_2_length_minutes
            };
            return timers;
        }

        public async Task<Result<ReturnCode>> SetAllWeekTimersAsync(int deviceId, WeekTimers timers)
        {
            PacketBuilder packetBuilder = new PacketBuilder(useCrc16: false);
            // Argument order defines the packet: for each of the 14 timers, Monday1 through
            // Sunday2, it sends start hour, start minute, length in minutes and the enabled byte,
            // 56 values in all. This order differs from the field order in the reply that
            // MapWeekTimerResponse reads. Every timer must be non-null, because a null one throws
            // before anything is sent.
            string packet = packetBuilder.BuildPackage(XlinkParameter.SetAllWeekTimer,
                timers.Monday1.StartHour, timers.Monday1.StartMinute, timers.Monday1.LengthMinutes,
                timers.Monday1.IsEnabledToByte(),
                timers.Monday2.StartHour, timers.Monday2.StartMinute, timers.Monday2.LengthMinutes,
                timers.Monday2.IsEnabledToByte(),
                timers.Tuesday1.StartHour, timers.Tuesday1.StartMinute, timers.Tuesday1.LengthMinutes,
                timers.Tuesday1.IsEnabledToByte(),
                timers.Tuesday2.StartHour, timers.Tuesday2.StartMinute, timers.Tuesday2.LengthMinutes,
                timers.Tuesday2.IsEnabledToByte(),
                timers.Wednesday1.StartHour, timers.Wednesday1.StartMinute, timers.Wednesday1.LengthMinutes,
                timers.Wednesday1.IsEnabledToByte(),
                timers.Wednesday2.StartHour, timers.Wednesday2.StartMinute, timers.Wednesday2.LengthMinutes,
                timers.Wednesday2.IsEnabledToByte(),
                timers.Thursday1.StartHour, timers.Thursday1.StartMinute, timers.Thursday1.LengthMinutes,
                timers.Thursday1.IsEnabledToByte(),
                timers.Thursday2.StartHour, timers.Thursday2.StartMinute, timers.Thursday2.LengthMinutes,
                timers.Thursday2.IsEnabledToByte(),
                timers.Friday1.StartHour, timers.Friday1.StartMinute, timers.Friday1.LengthMinutes,
                timers.Friday1.IsEnabledToByte(),
                timers.Friday2.StartHour, timers.Friday2.StartMinute, timers.Friday2.LengthMinutes,
                timers.Friday2.IsEnabledToByte(),
                timers.Saturday1.StartHour, timers.Saturday1.StartMinute, timers.Saturday1.LengthMinutes,
                timers.Saturday1.IsEnabledToByte(),
                timers.Saturday2.StartHour, timers.Saturday2.StartMinute, timers.Saturday2.LengthMinutes,
                timers.Saturday2.IsEnabledToByte(),
                timers.Sunday1.StartHour, timers.Sunday1.StartMinute, timers.Sunday1.LengthMinutes,
                timers.Sunday1.IsEnabledToByte(),
                timers.Sunday2.StartHour, timers.Sunday2.StartMinute, timers.Sunday2.LengthMinutes,
                timers.Sunday2.IsEnabledToByte());

            // Success means only that the HTTP send was accepted; the device's reply to the new
            // timers is not read here.
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            return CreateReturnCodeFromCommandResponse(response);
        }

        public async Task<Result<ReturnCode>> SetTimerModeAsync(int deviceId, DayOfWeek day, byte timerNumber,
            bool mode)
        {
            // Shifts DayOfWeek so that Monday is 0 and Sunday is 6: Sunday (0) gives (0+6)%7 = 6,
            // and Monday (1) gives 0.
            int dayIndex = ((int) day + 6) % 7;
            // Two timers per day, so the slot is dayIndex*2 plus timerNumber. Wednesday with
            // timerNumber 1 gives 2*2+1 = 5. With timerNumber 0 or 1, the result stays within 0 to
            // 13.
            byte timerIndex = (byte) (dayIndex * 2 + timerNumber);
            byte modeValue = mode ? (byte) 1 : (byte) 0;
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetTimerMode,
                timerIndex, modeValue);

            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            return CreateReturnCodeFromCommandResponse(response);
        }

        public async Task<Result<ReturnCode>> SetClockAsync(int deviceId, UInt32 utcTime, int timezoneOffset)
        {
            // The UInt32 time and the int offset are passed with their own types, so PacketBuilder
            // receives them as distinct argument types.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetClock,
                utcTime, timezoneOffset);

            // The clock commands are the only callers that send on datapoint index 1.
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet, 1);
            return CreateReturnCodeFromCommandResponse(response);
        }

        public async Task<Result<TimeResponse>> GetClockAsync(int deviceId)
        {
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetClock);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet, 1);
            if (response.Type == ResultType.Ok)
            {
                // The reply is read from the DataPointTransfer datapoint, not from a GetClock
                // datapoint. With T as string, CheckAndDeliverResponse returns the raw value with
                // no NAK check or JSON parsing.
                Result<string> realResponse = await CheckAndDeliverResponse<string>(XlinkParameter.DataPointTransfer, deviceId);

                if (realResponse.Type == ResultType.Ok)
                {
                     string s = realResponse.Data;

                     // The value is treated as a hex string. Characters 6-7 must be "00".
                     // Characters 8-15 hold the time and characters 16-23 hold the offset, so at
                     // least 24 characters are needed, or Substring throws.
                     if (s.Substring(6, 2) == "00")
                     {
                         byte[] unixTimeBytes = this.StringToByteArray(s.Substring(8, 8));
                         // BitConverter reads bytes in the machine's byte order. On a
                         // little-endian host, "a1b2c3d4" becomes bytes A1 B2 C3 D4, which gives
                         // 0xD4C3B2A1.
                         UInt32 unixTime = BitConverter.ToUInt32(unixTimeBytes, 0);
                         
                         byte[] offsetBytes = StringToByteArray(s.Substring(16, 8));
                         Int32 offset = BitConverter.ToInt32(offsetBytes, 0);

                         TimeResponse timeResponse = new TimeResponse();
                         // ReturnCode is set to 0 because only the "00" branch reaches this point.
                         timeResponse.ReturnCode = 0;
                         timeResponse.ResponsePayload = s;
                         timeResponse.UtcTime = unixTime;
                         timeResponse.TimeZoneOffset = offset;

                         return new Result<TimeResponse>(timeResponse);
                     }

                     return new Result<TimeResponse>(ResultType.BadRequest, "Response was in unexpected format");
                }

                return new Result<TimeResponse>(realResponse.Type, realResponse.Errors);
            }

            return new Result<TimeResponse>(response.Type, response.Errors);
        }

        /// <summary>
        /// Turns a hex string into bytes two characters at a time, taking only the even start
        /// positions. "0a1f" gives 0x0A, 0x1F. The length must be even, because an odd length makes
        /// the last Substring run past the end and throw.
        /// </summary>
        private byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        public async Task<Result<ReturnCode>> RequestMowerStateAsync(int deviceId)
        {
            // The result reflects only the HTTP send. Any state the device reports afterwards is
            // not read by this method.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetStateCommand);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            return CreateReturnCodeFromCommandResponse(response);
        }

        public async Task<Result<ReturnCode>> SetPinCodeAsync(int deviceId, string pinCodeText)
        {
            // ushort.Parse throws for text that is not a number or is above 65535. That exception
            // is not caught here and reaches the caller.
            ushort pinCode = ushort.Parse(pinCodeText);
            if (pinCode == 0)
            {
                return new Result<ReturnCode>(ResultType.BadRequest, AppLanguage.InvalidPinCodeZero);
            }

            // 65535 goes in the old-pin slot and the new pin follows it, using the same
            // ChangePinCode parameter as ChangePinCodeAsync.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(
                XlinkParameter.ChangePinCode, (ushort) 65535, pinCode);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            return CreateReturnCodeFromCommandResponse(response);
        }

        public async Task<Result<ReturnCode>> ChangePinCodeAsync(int deviceId, string oldPinCodeText,
            string newPinCodeText)
        {
            // Both pins are parsed before the new one is checked. An unparsable old pin throws
            // even when the new pin is 0.
            ushort oldPinCode = ushort.Parse(oldPinCodeText);
            ushort newPinCode = ushort.Parse(newPinCodeText);
            if (newPinCode == 0)
            {
                return new Result<ReturnCode>(ResultType.BadRequest, AppLanguage.InvalidPinCodeZero);
            }

            string packet = new PacketBuilder(useCrc16: false).BuildPackage(
                XlinkParameter.ChangePinCode, oldPinCode, newPinCode);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            // Unlike SetPinCodeAsync, this method reads the device's reply, so a wrong old pin
            // comes back as the device's ReturnCode.
            if (response.Type == ResultType.Ok)
            {
                Result<ReturnResponseBase> realResponse =
                    await CheckAndDeliverResponse<ReturnResponseBase>(XlinkParameter.ChangePinCode, deviceId);

                if (realResponse.Type == ResultType.Ok)
                {
                    return new Result<ReturnCode>((ReturnCode) realResponse.Data.ReturnCode);
                }

                return new Result<ReturnCode>(realResponse.Type, realResponse.Errors);
            }

            // A failed send falls back to the status mapping, so a timeout gives ServerError
            // together with ReturnCode.ServerError.
            return CreateReturnCodeFromCommandResponse(response);
        }


        /// <summary>
        /// Tests one bit: b = 4 (binary 100) with pos 2 gives 4 &amp; 4 = 4, which is nonzero, so
        /// the result is true.
        /// </summary>
        private bool IsBitSet(byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        /// <summary>
        /// Sets or clears one bit and returns a byte. b = 5 with pos 2 and value false gives 5
        /// &amp; ~4 = 1. Bits above 7 in b are dropped by the cast: 0x105 with pos 0 cleared gives
        /// 0x04.
        /// </summary>
        private byte SetBit(int b, int pos, bool value)
        {
            if (value)
            {
                return (byte) (b | (1 << pos));
            }

            return (byte) (b & ~(1 << pos));
        }

        public async Task<Result<string>> GetDeviceName(int deviceId)
        {
            try
            {
                // Reads the name from stored device info over REST, with no packet sent to the
                // device.
                DeviceResponse response =
                    await _api.GetProductDeviceInfo(ProductIdRoboticLawnMower1, deviceId, GetAccessToken());

                if (response != null)
                {
                    return new Result<string>(response.name);
                }

                return new Result<string>(ResultType.NotFound, "Response was empty");
            }
            catch (ApiException ex)
            {
                // API errors and general exceptions both map to TokenExpired; only a timeout
                // becomes ServerError.
                return new Result<string>(ResultType.TokenExpired, ex.Message);
            }
            catch (TaskCanceledException)
            {
                return new Result<string>(ResultType.ServerError, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<string>(ResultType.TokenExpired, ex.Message);
            }
        }

        public async Task<Result<ReturnCode>> SetDeviceName(int deviceId, string name, string sn)
        {
            try
            {
                DeviceRequest req = new DeviceRequest()
                {
                    name = name,
                    sn = sn
                };
                // Writes the name and serial number together. Success is judged by the name echoed
                // back by the server.
                DeviceResponse response = await _api.PutProductDeviceInfo(ProductIdRoboticLawnMower1, deviceId, req,
                    GetAccessToken());
                // Ordinal string equality decides the result. Any difference in the echoed name,
                // including letter case, gives ActionFailed.
                if (response.name == name)
                {
                    return new Result<ReturnCode>(ReturnCode.Ok);
                }

                return new Result<ReturnCode>(ReturnCode.ActionFailed);
            }
            catch (ApiException ex)
            {
                // Returns the raw error body instead of the exception message, unlike the getter
                // above.
                return new Result<ReturnCode>(ResultType.TokenExpired, ex.Content);
            }
            catch (TaskCanceledException)
            {
                return new Result<ReturnCode>(ResultType.ServerError, AppLanguage.ConnectionProblems);
            }
            catch (Exception error)
            {
                return new Result<ReturnCode>(ResultType.ServerError, error.Message);
            }
        }

        public async Task<Result<bool>> GetRainSensorSetting(int deviceId)
        {
            try
            {
                // The rain sensor flag is a stored device property read over REST, not a device
                // packet, so this works even without a command round trip.
                Device device = await _api.GetProductDeviceProperties(ProductIdRoboticLawnMower1, deviceId,
                    IS_RAIN_SENSOR_ON,
                    GetAccessToken());

                return new Result<bool>(device.isRainSensorOn);
            }
            catch (ApiException ex)
            {
                return new Result<bool>(ResultType.TokenExpired, ex.Content);
            }
            catch (Exception ex)
            {
                return new Result<bool>(ResultType.ExceptionError, ex.Message);
            }
        }

        public async Task<Result<ReturnCode>> SetRainSensorSetting(int deviceId, bool isRainSensor)
        {
            try
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                map.Add(IS_RAIN_SENSOR_ON, isRainSensor);
                // The server's string response is not inspected; reaching the next line without an
                // exception counts as success.
                string response = await _api.postProductDeviceProperty(ProductIdRoboticLawnMower1, deviceId, map,
                    GetAccessToken());

                return new Result<ReturnCode>(ReturnCode.Ok);
            }
            catch (ApiException ex)
            {
                return new Result<ReturnCode>(ResultType.TokenExpired, ex.Content);
            }
            catch (Exception ex)
            {
                return new Result<ReturnCode>(ResultType.ExceptionError, ex.Message);
            }
        }

        public async Task<Result<bool>> GetFrostSensorSetting(int deviceId)
        {
            string packet =
                new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetFrostSensor);
            // Like GetAllWeekTimersAsync, this reads the status datapoint directly and runs no NAK
            // check.
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);

            if (res.Type == ResultType.Ok)
            {
                Result<DeviceStatusResponse> response = await GetDeviceStatus(deviceId);

                if (response.Type == ResultType.Ok)
                {
                    if (response.Data.Datapoints.TryGetValue(
                        ParameterIndexMap.GetIndexForParameter(XlinkParameter.GetFrostSensor).ToString(), out var dp))
                    {
                        var point = MapResponseToStatus<GetFrostSensorResponse>(dp.Value);

                        if (point != null)
                        {
                            // Only a frost_sensor value of 1 counts as on; any other number reads
                            // as off.
                            return new Result<bool>(point.frost_sensor == 1);
                        }
                    }

                    return new Result<bool>(ResultType.BadRequest, "Response was in unexpected format");
                }

                return new Result<bool>(response.Type, response.Errors);
            }

            return new Result<bool>(res.Type, res.Errors);
        }

        public async Task<Result<bool>> GetUseWireSettingAsync(int deviceId)
        {
            string packet =
                new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetUseWire);

            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);

            if (res.Type == ResultType.Ok)
            {
                // Uses DelayTimeResponse for the reply, and CheckAndDeliverResponse applies its
                // NAK check first.
                Result<DelayTimeResponse> output = await CheckAndDeliverResponse<DelayTimeResponse>(XlinkParameter.GetUseWire, deviceId);

                if (output.Type == ResultType.Ok)
                {
                    // When ReturnCode is nonzero, the code reaches the shared return below with
                    // output.Type still Ok.
                    if (output.Data.ReturnCode == 0)
                    {
                        // 0xFF is the value SetUseWireSettingAsync writes for "off", so any other
                        // delay reads as wire in use.
                        return new Result<bool>(output.Data.DelayTime != 0xFF);
                    }
                }

                return new Result<bool>(output.Type, output.Errors);
            }
            return new Result<bool>(res.Type, res.Errors);
        }

        /// <summary>
        /// Reads the device's reply to a command just sent, with one status call and no wait or
        /// retry. It looks up the parameter's datapoint; for T string it returns the raw value.
        /// Otherwise it deserializes the "response" JSON as NegativeAckResponse, checks the payload
        /// with CheckForNak, and only then deserializes the same JSON again as T. A failed status
        /// call, a missing datapoint or unparsable JSON all give the same BadRequest result.
        /// </summary>
        private async Task<Result<T>> CheckAndDeliverResponse<T>(XlinkParameter parameter, int deviceId)
        {
            Result<DeviceStatusResponse> state = await GetDeviceStatus(deviceId);
            if (state.Type == ResultType.Ok)
            {
                if (state.Data.Datapoints.TryGetValue(
                    ParameterIndexMap.GetIndexForParameter(parameter).ToString(), out var dp))
                {
                    // The string case skips both the NAK check and JSON parsing, because
                    // GetClockAsync reads the value as hex.
                    if (typeof(T) == typeof(string))
                    {
                        T realData = (T)Convert.ChangeType(dp.Value, typeof(T));
                        return new Result<T>(realData);
                    }

                    var point = MapResponseToStatus<NegativeAckResponse>(dp.Value);

                    if (point != null)
                    {
                        ResultType result = CheckForNak(point.Payload, parameter);

                        if (result == ResultType.Ok)
                        {
                            // MapResponseToStatus can still return null here if the JSON parses as
                            // NegativeAckResponse but not as T, and that null is passed on as Ok
                            // data.
                            T realData = MapResponseToStatus<T>(dp.Value);
                            return new Result<T>(realData);
                        }
                        else
                        {
                            // The NAK type goes back to the caller. These types are outside
                            // CreateReturnCodeFromCommandResponse's switch, so they must not be
                            // passed to it.
                            return new Result<T>(result, "NAK");
                        }
                    }
                }
            }

            return new Result<T>(ResultType.BadRequest, "Response was in unexpected format");
        }

        private ResultType CheckForNak(string payload, XlinkParameter param)
        {
            // Payloads without this prefix count as normal replies and return Ok. The comparison
            // is made in lower case, so upper-case hex matches too.
            if (payload.ToLower().StartsWith("ffff04"))
            {
                // Builds a packet for the same parameter with no arguments and keeps its first
                // four hex characters, which are compared with the end of the payload.
                string parameterId = new PacketBuilder(useCrc16: false).BuildPackage(param).Substring(0,4).ToLower();
                if (payload.ToLower().EndsWith(parameterId))
                {
                    // Characters 6-7 choose the NAK kind: "00" means security lock, and any other
                    // pair means invalid parameter.
                    if (payload.Substring(6, 2) == "00")
                        return ResultType.Cmd_NAK_SecurityLock;
                    else
                        return ResultType.Cmd_NAK_InvalidParameter;
                }

                // A prefixed payload whose ending does not match this parameter is reported as
                // BadRequest, not as a NAK.
                return ResultType.BadRequest;
            }

            return ResultType.Ok;
        }


        public async Task<Result<ReturnCode>> SetUseWireSettingAsync(int deviceId, bool isUseWire)
        {
            // Off is sent as 0xFF and on as 5. GetUseWireSettingAsync reads the value back by
            // comparing it with 0xFF.
            byte val = 0XFF;
            if (isUseWire)
                val = 5;

            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetUseWire, val);

            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);
            return CreateReturnCodeFromCommandResponse(res);
        }

        public async Task<Result<ReturnCode>> SetCorridorWidthForBoundaryWireAsync(int deviceId, int maxDistance)
        {
            // Widths outside 0 to 20 return ActionFailed without sending anything to the device.
            if (maxDistance < 0 || maxDistance > 20)
                return new Result<ReturnCode>(ReturnCode.ActionFailed);
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(
                XlinkParameter.SetCorridorWidthForBoundaryWire, (byte) 0, (byte) maxDistance);

            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);
            if (res.Type == ResultType.Ok)
                return new Result<ReturnCode>((ReturnCode) res.Data.Status);

            return new Result<ReturnCode>(res.Type, res.Errors);
        }

        public async Task<Result<ReturnCode>> SetCorridorWidthForGuideWireAsync(int deviceId, int maxDistance)
        {
            // Same 0 to 20 range check as the boundary wire setter, and out-of-range values are
            // never sent.
            if (maxDistance < 0 || maxDistance > 20)
                return new Result<ReturnCode>(ReturnCode.ActionFailed);
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(
                XlinkParameter.SetCorridorWidthForGuideWire, (byte) 0, (byte) maxDistance);

            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);
            if (res.Type == ResultType.Ok)
                return new Result<ReturnCode>((ReturnCode) res.Data.Status);

            return new Result<ReturnCode>(res.Type, res.Errors);
        }

        public async Task<Result<string>> UnsubscribeDeviceAsync(int deviceId, int userId)
        {
            try
            {
                UnSubscribeRequest request = new UnSubscribeRequest()
                {
                    deviceId = deviceId.ToString()
                };
                // The device id is sent as a string inside the request body, while the user id
                // goes in the call's arguments.
                string res = await _api.postUserUnSubscribe(userId, request, GetAccessToken());

                // A null body counts as failure. Any non-null string, even an empty one, is
                // returned as Ok data.
                if (res != null)
                    return new Result<string>(res);

                return new Result<string>(ResultType.TokenExpired, "Error unsubscribe");
            }
            catch (ApiException ex)
            {
                // ReadError's result is used for the device-not-exists code; every other API error
                // keeps the exception message, and all of them are typed TokenExpired.
                ErrorModel err = ReadError(ex);
                if (err.error.code == XLinkErrorCodes.ERROR_API_DEVICE_NOT_EXISTS)
                    return new Result<string>(ResultType.TokenExpired, "Device Id doesn't exist");
                return new Result<string>(ResultType.TokenExpired, ex.Message);
            }
            catch (Exception ex)
            {
                return new Result<string>(ResultType.ExceptionError, ex.Message);
            }
        }

        public async Task<Result<ReturnCode>> SetFrostSensorSetting(int deviceId, bool isFrostSensor)
        {
            byte isOn = isFrostSensor ? (byte) 1 : (byte) 0;
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetFrostSensor,
                isOn);
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);
            // Both a failed type and missing Data return early, so the cast below always has a
            // response to read.
            if (res.Type != ResultType.Ok || res.Data == null)
                return new Result<ReturnCode>(res.Type, res.Errors);
            return new Result<ReturnCode>((ReturnCode) res.Data.Status);
        }

        /// <summary>
        /// Reads the security level mask with the pin, then tests one bit. Callers use bit 0 for
        /// pin protection, bit 2 for alarm and bit 3 for geofence. A nonzero device ReturnCode
        /// becomes Forbidden for a pin error and BadRequest for anything else.
        /// </summary>
        private async Task<Result<bool>> GetSecurityResult(int deviceId, int bitPosition, ushort pinCode)
        {
            Result<GetSecurityLevelResponse> res = await GetSecuritySettingsResponse(deviceId, pinCode);

            if (res.Type == ResultType.Ok)
            {
                if (res.Data.ReturnCode == 0)
                {
                    if (res.Data != null)
                    {
                        // The level is cast to a byte before testing, so only bits 0 to 7 can be
                        // read.
                        bool isResult = IsBitSet((byte) res.Data.SecurityLevel, bitPosition);
                        return new Result<bool>(isResult);
                    }
                }
                else
                {
                    if (res.Data.ReturnCode == (int)ReturnCode.SetSettingPinCodeError)
                        return new Result<bool>(ResultType.Forbidden,
                            AppLanguage.SettingSetPincodeError);
                    else
                        return new Result<bool>(ResultType.BadRequest, AppLanguage.ErrorLoadSettings);
                }
            }

            return new Result<bool>(res.Type, res.Errors);
        }

        public async Task<Result<int>> GetSecurityLevelAsync(int deviceId, ushort pinCode)
        {
            // Same flow and error mapping as GetSecurityResult, but it returns the whole level
            // instead of a single bit.
            Result<GetSecurityLevelResponse> res = await GetSecuritySettingsResponse(deviceId, pinCode);

            if (res.Type == ResultType.Ok)
            {
                if (res.Data.ReturnCode == 0)
                {
                    if (res.Data != null)
                    {
                        return new Result<int>(res.Data.SecurityLevel);
                    }
                }
                else
                {
                    if (res.Data.ReturnCode == (int)ReturnCode.SetSettingPinCodeError)
                        return new Result<int>(ResultType.Forbidden,
                            AppLanguage.SettingSetPincodeError);
                    else
                        return new Result<int>(ResultType.BadRequest, AppLanguage.ErrorLoadSettings);
                }
            }

            return new Result<int>(res.Type, res.Errors);
        }


        /// <summary>
        /// Shared first step of every security getter and setter: it sends the pin with
        /// GetSecurityLevel and reads the reply, including the NAK check.
        /// </summary>
        private async Task<Result<GetSecurityLevelResponse>> GetSecuritySettingsResponse(int deviceId, ushort pinCode)
        {
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetSecurityLevel, pinCode);
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);

            if (res.Type == ResultType.Ok)
            {
                return await CheckAndDeliverResponse<GetSecurityLevelResponse>(XlinkParameter.GetSecurityLevel,
                    deviceId);
            }

            return new Result<GetSecurityLevelResponse>(res.Type, res.Errors);
        }

        public async Task<Result<bool>> GetAlarmSetting(int deviceId, ushort pinCode)
        {
            // The alarm flag is bit 2 of the security level.
            return await GetSecurityResult(deviceId, 2, pinCode);
        }

        public async Task<Result<ReturnCode>> SetAlarmSetting(int deviceId, bool isAlarm, ushort pinCode)
        {
            // Read-modify-write: the current level is fetched first, so that changing bit 2 leaves
            // the other bits as the device reported them.
            Result<GetSecurityLevelResponse> res = await GetSecuritySettingsResponse(deviceId, pinCode);

            if (res.Type == ResultType.Ok)
            {
                // SetBit returns a byte, so any level bits above 7 are not written back.
                ushort level = SetBit(res.Data.SecurityLevel, 2, isAlarm);
                string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetSecurityLevel,
                    pinCode, level);
                Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
                if (response.Type == ResultType.Ok)
                {
                    // Only the HTTP Status is returned here; the device's reply to the write is
                    // not read, unlike the geofence and pin-protection setters.
                    return new Result<ReturnCode>((ReturnCode)response.Data.Status);
                }

                return CreateReturnCodeFromCommandResponse(response);
            }

            return new Result<ReturnCode>(res.Type, res.Errors);
        }

        public async Task<Result<bool>> GetGeofenceUseSettingAsync(int deviceId, ushort pinCode)
        {
            // The geofence flag is bit 3 of the security level.
            return await GetSecurityResult(deviceId, 3, pinCode);
        }

        public async Task<Result<ReturnCode>> SetGeofenceUseSettingAsync(int deviceId, bool isGeofenceCenterPoint,
            ushort pinCode)
        {
            Result<GetSecurityLevelResponse> res = await GetSecuritySettingsResponse(deviceId, pinCode);

            if (res.Type == ResultType.Ok)
            {
                // Same read-modify-write as SetAlarmSetting, but on bit 3, and the device's reply
                // is then read through CheckAndDeliverResponse.
                ushort level = SetBit(res.Data.SecurityLevel, 3, isGeofenceCenterPoint);
                string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetSecurityLevel,
                    pinCode, level);
                Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
                if (response.Type == ResultType.Ok)
                {
                    Result<ReturnResponseBase> realResponse =
                        await CheckAndDeliverResponse<ReturnResponseBase>(XlinkParameter.SetSecurityLevel, deviceId);

                    if (realResponse.Type == ResultType.Ok)
                    {
                        return new Result<ReturnCode>((ReturnCode) realResponse.Data.ReturnCode);
                    }

                    return new Result<ReturnCode>(realResponse.Type, realResponse.Errors);
                }

                // A failed send goes through the status mapping, so a timeout gives
                // ReturnCode.ServerError.
                return CreateReturnCodeFromCommandResponse(response);
            }

            return new Result<ReturnCode>(res.Type, res.Errors);
        }

        public async Task<Result<ReturnCode>> SetGeofenceCenterPoint(int deviceId, double longitud, double latitud,
            ushort pinCode)
        {
            XlinkParameter param = XlinkParameter.SetGeoFenceCenterPoint;
            // The packet carries only the pin after the parameter.
            string packet = new PacketBuilder(useCrc16: false)
                .BuildPackage(param, pinCode);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            if (response.Type == ResultType.Ok)
            {
                Result<ReturnResponseBase> realResponse =
                    await CheckAndDeliverResponse<ReturnResponseBase>(param, deviceId);

                if (realResponse.Type == ResultType.Ok)
                {
                    return new Result<ReturnCode>((ReturnCode) realResponse.Data.ReturnCode);
                }

                return new Result<ReturnCode>(realResponse.Type, realResponse.Errors);
            }

            return new Result<ReturnCode>(response.Type, response.Errors);
        }

        public async Task<Result<ReturnCode>> SetGeofenceCenterPoint(int deviceId, ushort pinCode)
        {
            XlinkParameter param = XlinkParameter.SetGeoFenceCenterPoint;
            // Builds the same packet as the overload above, with the pin as the only argument.
            string packet = new PacketBuilder(useCrc16: false)
                .BuildPackage(param, pinCode);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            if (response.Type == ResultType.Ok)
            {
                Result<ReturnResponseBase> realResponse =
                    await CheckAndDeliverResponse<ReturnResponseBase>(param, deviceId);

                if (realResponse.Type == ResultType.Ok)
                {
                    return new Result<ReturnCode>((ReturnCode) realResponse.Data.ReturnCode);
                }

                return new Result<ReturnCode>(realResponse.Type, realResponse.Errors);
            }

            return new Result<ReturnCode>(response.Type, response.Errors);
        }

        public async Task<Result<bool>> GetPinProtectionSetting(int deviceId, ushort pinCode)
        {
            // Pin protection is bit 0 of the security level.
            return await GetSecurityResult(deviceId, 0, pinCode);
        }

        public async Task<Result<ReturnCode>> SetPinProtectionSetting(int deviceId, bool isPinProtection,
            ushort pinCode)
        {
            Result<GetSecurityLevelResponse> res = await GetSecuritySettingsResponse(deviceId, pinCode);

            if (res.Type == ResultType.Ok)
            {
                // Same read-modify-write as the other security setters, on bit 0, followed by
                // reading the device's reply.
                ushort level = SetBit(res.Data.SecurityLevel, 0, isPinProtection);
                string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetSecurityLevel,
                    pinCode, level);
                Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
                if (response.Type == ResultType.Ok)
                {
                    Result<ReturnResponseBase> realResponse =
                        await CheckAndDeliverResponse<ReturnResponseBase>(XlinkParameter.SetSecurityLevel, deviceId);

                    if (realResponse.Type == ResultType.Ok)
                    {
                        return new Result<ReturnCode>((ReturnCode) realResponse.Data.ReturnCode);
                    }

                    return new Result<ReturnCode>(realResponse.Type, realResponse.Errors);
                }

                return CreateReturnCodeFromCommandResponse(response);
            }

            return new Result<ReturnCode>(res.Type, res.Errors);
        }

        public async Task<Result<GetStartPointEnabledResponse>> GetStartPointEnabledSettingAsync(int deviceId,
            int startPointNumber)
        {
            // Start point numbers 1 to 5 each pick their own parameter. Any other number keeps
            // this initial value, the same one as for number 1.
            XlinkParameter param = XlinkParameter.GetStartPointEnableCheckTime;
            switch (startPointNumber)
            {
                case 1:
                    param = XlinkParameter.GetStartPointEnableCheckTime;
                    break;
                case 2:
                    param = XlinkParameter.GetStartPointEnableMowTime;
                    break;
                case 3:
                    param = XlinkParameter.GetStartPointEnableMowTime1;
                    break;
                case 4:
                    param = XlinkParameter.GetStartPointEnableMowTime2;
                    break;
                case 5:
                    param = XlinkParameter.GetStartPointEnableMowTime3;
                    break;
            }

            string packet = new PacketBuilder(useCrc16: false).BuildPackage(param);
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);

            if (res.Type == ResultType.Ok)
            {
                // The reply is read from the datapoint of the chosen parameter, so each start
                // point has its own reply slot.
                return await CheckAndDeliverResponse<GetStartPointEnabledResponse>(param, deviceId);
            }

            return new Result<GetStartPointEnabledResponse>(res.Type, res.Errors);
        }

        public async Task<Result<GetStartPointResponse>> GetAllStartPointSettingsAsync(int deviceId)
        {
            // Fetches every start point in one command and reads the combined reply.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.GetAllStartPoint);
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);

            if (res.Type == ResultType.Ok)
            {
                return await CheckAndDeliverResponse<GetStartPointResponse>(XlinkParameter.GetAllStartPoint, deviceId);
            }

            return new Result<GetStartPointResponse>(res.Type, res.Errors);
        }

        public async Task<Result<ReturnResponseBase>> SetStartPointEnabledSettingAsync(int deviceId,
            int startPointNumber, byte enabled)
        {
            // As in the getter, numbers outside 1 to 5 fall back to the parameter used for number
            // 1.
            XlinkParameter param = XlinkParameter.SetStartPointEnableCheckTime;
            switch (startPointNumber)
            {
                case 1:
                    param = XlinkParameter.SetStartPointEnableCheckTime;
                    break;
                case 2:
                    param = XlinkParameter.SetStartPointEnableMowTime;
                    break;
                case 3:
                    param = XlinkParameter.SetStartPointEnableMowTime1;
                    break;
                case 4:
                    param = XlinkParameter.SetStartPointEnableMowTime2;
                    break;
                case 5:
                    param = XlinkParameter.SetStartPointEnableMowTime3;
                    break;
            }

            // enabled is sent as a single byte after the parameter.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(param, enabled);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            if (response.Type == ResultType.Ok)
            {
                return await CheckAndDeliverResponse<ReturnResponseBase>(param, deviceId);
            }

            return new Result<ReturnResponseBase>(response.Type, response.Errors);
        }

        public async Task<Result<GetStartPointResponse>> SetStartPointSettingsAsync(int deviceId, int startPointNumber,
            byte how,
            ushort distance, ushort howOften)
        {
            // Numbers outside 1 to 5 leave param at SetStartPointEnableCheckTime, the enable
            // parameter, not one of the SetStartPoint parameters.
            XlinkParameter param = XlinkParameter.SetStartPointEnableCheckTime;
            switch (startPointNumber)
            {
                case 1:
                    param = XlinkParameter.SetStartPoint;
                    break;
                case 2:
                    param = XlinkParameter.SetStartPoint1;
                    break;
                case 3:
                    param = XlinkParameter.SetStartPoint2;
                    break;
                case 4:
                    param = XlinkParameter.SetStartPoint3;
                    break;
                case 5:
                    param = XlinkParameter.SetStartPoint4;
                    break;
            }

            // The three values are packed in the order how, distance, howOften, as one byte
            // followed by two ushorts.
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(param, how, distance, howOften);
            Result<CommandResponse> res = await SendCommandRawAsync(deviceId, packet);
            if (res.Type == ResultType.Ok)
            {
                // After a successful send, the reply is read from the GetAllStartPoint datapoint
                // rather than from the datapoint of the set parameter, so the caller receives the
                // full start point data.
                return await CheckAndDeliverResponse<GetStartPointResponse>(XlinkParameter.GetAllStartPoint, deviceId);
            }

            return new Result<GetStartPointResponse>(res.Type, res.Errors);
        }
        
        public async Task<Result<ReturnCode>> SetFactorySettingResetAsync(int deviceId, ushort pinCode)
        {
            // The fixed value 3 is sent after the pin as the command's second argument.
            ushort level3parameterData = 3;
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.SetFactoryReset,
                pinCode, level3parameterData);
            
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            if (response.Type == ResultType.Ok)
            {
                Result<ReturnResponseBase> realResponse =
                    await CheckAndDeliverResponse<ReturnResponseBase>(XlinkParameter.SetFactoryReset, deviceId);

                if (realResponse.Type == ResultType.Ok)
                {
                    return new Result<ReturnCode>((ReturnCode) realResponse.Data.ReturnCode);
                }

                return new Result<ReturnCode>(realResponse.Type, realResponse.Errors);
            }

            return new Result<ReturnCode>(response.Type, response.Errors);
        }
        
        public async Task<Result<ReturnCode>> SetNewReadomLoopCodeAsync(int deviceId, ushort pinCode)
        {
            // The fixed value 1 is sent after the pin as the command's second argument.
            ushort parameterData = 1;
            string packet = new PacketBuilder(useCrc16: false).BuildPackage(XlinkParameter.ReadomLoopCode,
                pinCode, parameterData);
            Result<CommandResponse> response = await SendCommandRawAsync(deviceId, packet);
            if (response.Type == ResultType.Ok)
            {
                Result<ReturnResponseBase> realResponse =
                    await CheckAndDeliverResponse<ReturnResponseBase>(XlinkParameter.ReadomLoopCode, deviceId);

                if (realResponse.Type == ResultType.Ok)
                {
                    return new Result<ReturnCode>((ReturnCode) realResponse.Data.ReturnCode);
                }

                return new Result<ReturnCode>(realResponse.Type, realResponse.Errors);
            }

            return new Result<ReturnCode>(response.Type, response.Errors);
        }

        public async Task<Result<ReturnCode>> DeleteRainSensorSetting(int deviceId)
        {
            try
            {
                // Removes the stored property under the same key the rain sensor getter and setter
                // use.
                await _api.DeleteProductDeviceProperties(ProductIdRoboticLawnMower1, deviceId, IS_RAIN_SENSOR_ON,
                    GetAccessToken());

                return new Result<ReturnCode>(ReturnCode.Ok);
            }
            catch (ApiException ex)
            {
                return new Result<ReturnCode>(ResultType.TokenExpired, ex.Content);
            }
            catch (Exception ex)
            {
                return new Result<ReturnCode>(ResultType.ExceptionError, ex.Message);
            }
        }
    }
}
