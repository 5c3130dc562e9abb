namespace ApplicationInterfaces.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Enums;
    using ApplicationModels.Models.Command;
    using ApplicationModels.Models.Device;

    /// <summary>
    /// Pin codes travel as text in ChangePinCodeAsync and SetPinCodeAsync but as ushort in
    /// StartMowerAsync and the pin-taking calls, which limits those to 0..65535.
    /// </summary>
    public interface IDeviceService
    {
        Task<Result<DeviceStatusResponse>> GetDeviceStatus(int deviceId);

        /// <summary>
        /// map defaults to null, so implementations must accept a call that leaves it out.
        /// </summary>
        Task<Result<SubscribeDevicesResponse>> GetUserSubscribeDevices(int userid, IDictionary<string, object> map = null);

        /// <summary>
        /// Takes userId before deviceId, the reverse of UnsubscribeDeviceAsync; both are int, so
        /// swapped arguments still compile.
        /// </summary>
        Task<Result<DeviceInfo>> GetDeviceSubscribedInfo(int userId, int deviceId);

        Task<Result<ReturnCode>> RequestMowerStateAsync(int deviceId);

        /// <summary>
        /// Needs the old pin as well as the new one, unlike SetPinCodeAsync.
        /// </summary>
        Task<Result<ReturnCode>> ChangePinCodeAsync(int deviceId, string oldPinCodeText, string newPinCodeText);

        Task<Result<ReturnCode>> SetPinCodeAsync(int deviceId, string pinCodeText);

        /// <summary>
        /// deviceId comes first here, the reverse of GetDeviceSubscribedInfo.
        /// </summary>
        Task<Result<string>> UnsubscribeDeviceAsync(int deviceId, int userId);

        /// <summary>
        /// Synchronous, unlike the rest of the interface; the caller picks T for the text being
        /// mapped.
        /// </summary>
        T MapResponseToStatus<T>(string response);

        /// <summary>
        /// Request-side counterpart of MapResponseToStatus, with the same caller-chosen T.
        /// </summary>
        T MapRequestToStatus<T>(string request);

        /// <summary>
        /// Both optional values default to 0; minutesOverrideTimer, a ushort, reaches at most 65535
        /// minutes.
        /// </summary>
        Task<Result<ReturnCode>> StartMowerAsync(int deviceId, ushort minutesOverrideTimer = 0, ushort pin = 0);

        /// <summary>
        /// Takes no pin, unlike StartMowerAsync.
        /// </summary>
        Task<Result<ReturnCode>> StopMowerAsync(int deviceId);

        /// <summary>
        /// minutesParkTime defaults to 0 and, as a ushort, tops out at 65535 minutes, about 45.5
        /// days.
        /// </summary>
        Task<Result<ReturnCode>> ParkMowerAsync(int deviceId, ushort minutesParkTime = 0);

        /// <summary>
        /// Returns the CommandResponse rather than a ReturnCode; index defaults to 0.
        /// </summary>
        Task<Result<CommandResponse>> SendCommandRawAsync(int devId, string hexData, int index = 0);

        Task<Result<WeekTimers>> GetAllWeekTimersAsync(int deviceId);

        /// <summary>
        /// Takes the same WeekTimers type that GetAllWeekTimersAsync returns, so a read, edit and
        /// write needs no conversion.
        /// </summary>
        Task<Result<ReturnCode>> SetAllWeekTimersAsync(int deviceId, WeekTimers timers);

        /// <summary>
        /// day is System.DayOfWeek, where Sunday is 0 and Saturday 6; timerNumber, a byte, spans
        /// 0..255.
        /// </summary>
        Task<Result<ReturnCode>> SetTimerModeAsync(int deviceId, DayOfWeek day, byte timerNumber, bool mode);

        /// <summary>
        /// utcTime is unsigned while timezoneOffset is signed, so offsets on either side of UTC
        /// fit.
        /// </summary>
        Task<Result<ReturnCode>> SetClockAsync(int deviceId, uint utcTime, int timezoneOffset);

        /// <summary>
        /// Returns a TimeResponse, not the time and offset pair that SetClockAsync takes.
        /// </summary>
        Task<Result<TimeResponse>> GetClockAsync(int deviceId);

        Task<Result<string>> GetDeviceName(int deviceId);

        /// <summary>
        /// Takes the serial number alongside the new name, while GetDeviceName needs only the
        /// device id.
        /// </summary>
        Task<Result<ReturnCode>> SetDeviceName(int deviceId, string name, string sn);

        #region BLE       
        /// <summary>
        /// Getting use wire setting from mower
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <returns>TRUE if use wire is set</returns>
        Task<Result<bool>> GetUseWireSettingAsync(int deviceId);

        /// <summary>
        /// Setting the wire usage setting for boundary wires
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <param name="isUseWire">TRUE if use wire for boundary wires</param>
        /// <returns>Success or fail</returns>
        Task<Result<ReturnCode>> SetUseWireSettingAsync(int deviceId, bool isUseWire);

        /// <summary>
        /// Getting the RainSensorSetting
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <returns>TRUE if rain sensor setting is set</returns>
        Task<Result<bool>> GetRainSensorSetting(int deviceId);

        /// <summary>
        /// Setting the rainsensor off of the mower
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <param name="isRainSensor">TRUE if rain sensor on the mower should be enabled</param>
        /// <returns>Success or fail</returns>
        Task<Result<ReturnCode>> SetRainSensorSetting(int deviceId, bool isRainSensor);

        /// <summary>
        /// Getting the FrostSensorSetting
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <returns>TRUE if frost sensor setting is set</returns>
        Task<Result<bool>> GetFrostSensorSetting(int deviceId);

        /// <summary>
        /// Setting the FrostSesonr off of the mower
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <param name="isFrostSensor">TRUE if frost sensor on the mower should be enabled</param>
        /// <returns>Success or fail</returns>
        Task<Result<ReturnCode>> SetFrostSensorSetting(int deviceId, bool isFrostSensor);

        Task<Result<ReturnCode>> DeleteRainSensorSetting(int deviceId);
     
        /// <summary>
        /// Getting the security level.
        /// </summary>
        /// <param name="deviceId">Device id</param>
        /// <param name="pinCode">Pin code</param>
        /// <returns>0 = far away, 1 = next to mower, 2 = extreme security (AT THE MOWER)</returns>
        Task<Result<int>> GetSecurityLevelAsync(int deviceId, ushort pinCode);

        /// <summary>
        /// Getting wheter the mower is in alarm mode
        /// </summary>
        /// <param name="deviceId">deviceId</param>
        /// <param name="pinCode">Pin</param>
        /// <returns>TRUE if mower is in alarm mode</returns>
        Task<Result<bool>> GetAlarmSetting(int deviceId, ushort pinCode);

        /// <summary>
        /// Setting the mower in, or out of, alarm mode
        /// </summary>
        /// <param name="deviceId">deviceId</param>
        /// <param name="isAlarm">Set to TRUE when to switch on alarm</param>
        /// <param name="pinCode">Pin</param>
        /// <returns>Success or not</returns>
        Task<Result<ReturnCode>> SetAlarmSetting(int deviceId, bool isAlarm, ushort pinCode);

        /// <summary>
        /// Checking if using geo fence setting is enabled.
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="pinCode">Pin</param>
        /// <returns>TRUE if geo fence setting enabled</returns>
        Task<Result<bool>> GetGeofenceUseSettingAsync(int deviceId, ushort pinCode);

        /// <summary>
        /// Setting the geofence center point enabled.
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="isGeofenceCenterPoint">Is geo fence setting.</param>
        /// <param name="pinCode">Pin</param>
        /// <returns>Success or Not</returns>
        Task<Result<ReturnCode>> SetGeofenceUseSettingAsync(int deviceId, bool isGeofenceCenterPoint, ushort pinCode);

        /// <summary>
        /// Setting the current position as geofence center point.
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="pinCode">Pin</param>
        /// <returns>Success or Not</returns>
        Task<Result<ReturnCode>> SetGeofenceCenterPoint(int deviceId, ushort pinCode);

        /// <summary>
        /// Check if pin should be used in certain cases.
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="pinCode">Pin</param>
        /// <returns>TRUE if pin protection is activated.</returns>
        Task<Result<bool>> GetPinProtectionSetting(int deviceId, ushort pinCode);

        /// <summary>
        /// Set pin protection on and off
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="isPinProtection">TRUE if pin protection should be activated.</param>
        /// <param name="pinCode">Pin</param>
        /// <returns>Success or Not</returns>
        Task<Result<ReturnCode>> SetPinProtectionSetting(int deviceId, bool isPinProtection, ushort pinCode);

        /// <summary>
        /// Resets the factory.
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="pinCode">Pin code</param>
        /// <returns>Success or not</returns>
        Task<Result<ReturnCode>> SetFactorySettingResetAsync(int deviceId, ushort pinCode);

        /// <summary>
        /// Takes a pin, like the factory reset above it.
        /// </summary>
        Task<Result<ReturnCode>> SetNewReadomLoopCodeAsync(int deviceId, ushort pinCode);

        /// <summary>
        /// Get using stoppingpoint setting.
        /// </summary>
        /// <returns>TRUE if starting point setting is used.</returns>
        /// <param name="deviceId">Device Id</param>
        Task<Result<GetStartPointEnabledResponse>> GetStartPointEnabledSettingAsync(int deviceId, int startPointNumber);

        /// <summary>
        /// Gets all start point settings.
        /// </summary>
        /// <returns>All start points</returns>
        /// <param name="deviceId">Device Id</param>
        Task<Result<GetStartPointResponse>> GetAllStartPointSettingsAsync(int deviceId);

        /// <summary>
        /// Setting using stoppingpoint setting.
        /// </summary>
        /// <returns>TRUE if using starting point.</returns>
        /// <param name="deviceId">Device Id</param>
        /// <param name="enabled">0=off 1=on.</param>
        Task<Result<ReturnResponseBase>> SetStartPointEnabledSettingAsync(int deviceId, int startPointNumber, byte enabled);

        /// <summary>
        /// Setting all start point settings.
        /// </summary>
        /// <returns>All new starting point settings</returns>
        /// <param name="deviceId">Device Id</param>
        /// <param name="startPointNumber">Startpoint number 0-0xff</param>
        /// <param name="how">0=Random in radius; 1=On boundary wire;2=once on every guidewire entry</param>
        /// <param name="distance">Meter 0-10.</param>
        /// <param name="howOften">mintues 0..720.</param>
        Task<Result<GetStartPointResponse>> SetStartPointSettingsAsync(int deviceId, int startPointNumber, byte how, ushort distance, ushort howOften);

        /// <summary>
        /// Get the cutting width: Boundary wire, guidewire
        /// </summary>
        /// <returns>Corridor with for guidewire and boundary wire</returns>
        /// <param name="deviceId">Device Id</param>
        Task<Result<GetCorridorWidthResponse>> GetCorridorWidthAsync(int deviceId);

        /// <summary>
        /// Sets the corridor with for boundary wire and guidewire.
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="maxDistance">Max distance cm</param>
        Task<Result<ReturnCode>> SetCorridorWidthForBoundaryWireAsync(int deviceId, int maxDistance);

        /// <summary>
        /// Sets the corridor with for guide wire.
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <param name="maxDistance">Max distance cm</param>
        Task<Result<ReturnCode>> SetCorridorWidthForGuideWireAsync(int deviceId, int maxDistance);
        #endregion
    }
}
