/*
 * Reads and writes mower settings per device id, each call returning a task of Result wrapping
 * either the setting's value or a ReturnCode. Week timers, alarm, geofence, pin protection, rain
 * sensor and starting point come first; the BLE region adds wire use, geofence radius and two
 * max-distance settings. Alarm, geofence and pin protection calls take a ushort pin code alongside
 * the device id.
 */
namespace ApplicationInterfaces.Repositories
{
    using System.Threading.Tasks;

    using ApplicationInterfaces.Services;

    using ApplicationModels.DataResult;
    using ApplicationModels.Enums;

    public interface ISettingsRepository
    {
        Task<Result<WeekTimers>> GetAllWeekTimersAsync(int deviceId);

        Task<Result<ReturnCode>> SetAllWeekTimersAsync(int deviceId, WeekTimers timers);

        Task<Result<bool>> GetAlarmSetting(int deviceId, ushort pinCode);

        Task<Result<ReturnCode>> SetAlarmSetting(int deviceId, bool isAlarm, ushort pinCode);

        Task<Result<bool>> GetGeofenceCenterPointSetting(int deviceId, ushort pinCode);

        /// <summary>
        /// Returns only a ReturnCode, not coordinates, while the matching setter below takes
        /// longitude and latitude.
        /// </summary>
        Task<Result<ReturnCode>> GetGeofenceCenterPoint(int deviceId);

        Task<Result<ReturnCode>> SetGeofenceCenterPointSetting(int deviceId, bool isGeofenceCenterPoint, ushort pinCode);

        /// <summary>
        /// Longitude comes before latitude here, the reverse of the (latitude, longitude) tuple
        /// from IDeviceInformationService, so check argument order when passing a position between
        /// them.
        /// </summary>
        Task<Result<ReturnCode>> SetGeofenceCenterPoint(int deviceId, double longitud, double latitud, ushort pinCode);

        Task<Result<bool>> GetPinProtectionSetting(int deviceId, ushort pinCode);

        Task<Result<ReturnCode>> SetPinProtectionSetting(int deviceId, bool isPinProtection, ushort pinCode);

        /// <summary>
        /// The rain sensor and starting point calls take no pin code, unlike the alarm, geofence
        /// and pin protection calls above.
        /// </summary>
        Task<Result<bool>> GetRainSensorSetting(int deviceId);

        Task<Result<ReturnCode>> SetRainSensorSetting(int deviceId, bool isRainSensor);

        Task<Result<bool>> GetStartinPointSetting(int deviceId);

        Task<Result<ReturnCode>> SetStartingPointSetting(int deviceId, bool isUseStartingPoint);

        #region BLE

        Task<Result<bool>> GetUseWireSettingAsync(int deviceId);

        Task<Result<ReturnCode>> SetUseWireSettingAsync(int deviceId, bool isUseWire);

        Task<Result<ReturnCode>> GetGeofenceCenterRadius(int deviceId, int radius);

        Task<Result<ReturnCode>> SetGeofenceCenterRadius(int deviceId, int radius, ushort pinCode);

        Task<Result<int>> GetMaxDistanceFromBoundaryFollowingToFindChargingStationAsync(int deviceId);

        Task<Result<ReturnCode>> SetMaxDistanceFromBoundaryFollowingToFindChargingStationAsync(int deviceId, int maxDistance);

        Task<Result<int>> GetMaxDistanceFromBoundaryWhenFollowingGuideWirePassagesAsync(int deviceId);

        Task<Result<ReturnCode>> SetMaxDistanceFromBoundaryWhenFollowingGuideWirePassagesAsync(int deviceId, int maxDistance);
        #endregion
    }
}
