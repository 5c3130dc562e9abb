/*
 * Answers the mower settings calls from the phone's persistent properties instead of from a
 * device. Every value is stored under its StorageConstants key joined with the device id, so the
 * alarm setting of device 7 lives under AlarmSetting7. All methods run synchronously and return
 * tasks that are already complete. Setters always report ReturnCode.Ok. A getter for a value never
 * written returns its default: false for flags, 0 for distances, and an empty string for JSON
 * text.
 */
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ObreNex.Constants;
using ObreNex.Repository.FormsPersistence;

namespace ObreNex.Repository
{
    /// <summary>
    /// Settings repository: the settings of each mower as last set from the app, kept on the phone.
    /// </summary>
    /// <seealso cref="ApplicationInterfaces.Repositories.ISettingsRepository" />
    public class SettingsRepository : ISettingsRepository
    {
        public Task<Result<WeekTimers>> GetAllWeekTimersAsync(int deviceId)
        {
            // Week timers are kept as JSON text, and the stored string is deserialized again on
            // every read.
            return Task.FromResult(new Result<WeekTimers>(StorageHelper.DeserializeFromJson<WeekTimers>((string)Get(StorageConstants.WeekTimers, deviceId, ""))));
        }

        public Task<Result<ReturnCode>> SetAllWeekTimersAsync(int deviceId, WeekTimers timers) => Set(StorageConstants.WeekTimers, deviceId, StorageHelper.SerializeToJson(timers));

        public Task<Result<bool>> GetAlarmSetting(int deviceId, ushort pinCode) => GetResult(StorageConstants.AlarmSetting, deviceId, false);

        public Task<Result<ReturnCode>> SetAlarmSetting(int deviceId, bool isAlarm, ushort pinCode) => Set(StorageConstants.AlarmSetting, deviceId, isAlarm);

        public Task<Result<bool>> GetGeofenceCenterPointSetting(int deviceId, ushort pinCode) => GetResult(StorageConstants.GeofenceCenterPointSetting, deviceId, false);

        public Task<Result<ReturnCode>> GetGeofenceCenterPoint(int deviceId)
        {
            // Reports only whether a center point exists: any stored text gives Ok, while an unset
            // entry reads as an empty string and gives NotFound. The coordinates themselves are
            // not returned.
            return Task.FromResult(new Result<ReturnCode>(Get(StorageConstants.GeofenceCenterPoint, deviceId, "") == "" ? ReturnCode.NotFound : ReturnCode.Ok));
        }

        public Task<Result<ReturnCode>> SetGeofenceCenterPointSetting(int deviceId, bool isGeofenceCenterPoint, ushort pinCode) => Set(StorageConstants.GeofenceCenterPointSetting, deviceId, isGeofenceCenterPoint);

        /// <summary>
        /// The point is saved as a JSON array with longitude first, then latitude.
        /// </summary>
        public Task<Result<ReturnCode>> SetGeofenceCenterPoint(int deviceId, double longitud, double latitud, ushort pinCode) => Set(StorageConstants.GeofenceCenterPoint, deviceId, StorageHelper.SerializeToJson(new[] { longitud, latitud }));

        public Task<Result<bool>> GetPinProtectionSetting(int deviceId, ushort pinCode) => GetResult(StorageConstants.PinProtectionSetting, deviceId, false);

        public Task<Result<ReturnCode>> SetPinProtectionSetting(int deviceId, bool isPinProtection, ushort pinCode) => Set(StorageConstants.PinProtectionSetting, deviceId, isPinProtection);

        public Task<Result<bool>> GetRainSensorSetting(int deviceId) => GetResult(StorageConstants.RainSensorSetting, deviceId, false);

        public Task<Result<ReturnCode>> SetRainSensorSetting(int deviceId, bool isRainSensor) => Set(StorageConstants.RainSensorSetting, deviceId, isRainSensor);

        public Task<Result<bool>> GetStartinPointSetting(int deviceId) => GetResult(StorageConstants.StartingPointSetting, deviceId, false);

        public Task<Result<ReturnCode>> SetStartingPointSetting(int deviceId, bool isUseStartingPoint) => Set(StorageConstants.StartingPointSetting, deviceId, isUseStartingPoint);

        public Task<Result<bool>> GetUseWireSettingAsync(int deviceId) => GetResult(StorageConstants.UseWireSetting, deviceId, false);

        public Task<Result<ReturnCode>> SetUseWireSettingAsync(int deviceId, bool isUseWire) => Set(StorageConstants.UseWireSetting, deviceId, isUseWire);

        public Task<Result<ReturnCode>> GetGeofenceCenterRadius(int deviceId, int radius)
        {
            // Succeeds only when the stored radius equals the one passed in. With 50 stored,
            // asking for 50 gives Ok and asking for 40 gives NotFound. An unset radius reads as
            // -1, so it gives NotFound for any radius except -1.
            return Task.FromResult(new Result<ReturnCode>(Get(StorageConstants.GeofenceCenterRadius, deviceId, -1) == radius ? ReturnCode.Ok : ReturnCode.NotFound));
        }

        public Task<Result<ReturnCode>> SetGeofenceCenterRadius(int deviceId, int radius, ushort pinCode) => Set(StorageConstants.GeofenceCenterRadius, deviceId, radius);

        public Task<Result<int>> GetMaxDistanceFromBoundaryFollowingToFindChargingStationAsync(int deviceId) => GetResult(StorageConstants.MaxDistanceToFindChargingStation, deviceId, 0);

        public Task<Result<ReturnCode>> SetMaxDistanceFromBoundaryFollowingToFindChargingStationAsync(int deviceId, int maxDistance) => Set(StorageConstants.MaxDistanceToFindChargingStation, deviceId, maxDistance);

        public Task<Result<int>> GetMaxDistanceFromBoundaryWhenFollowingGuideWirePassagesAsync(int deviceId) => GetResult(StorageConstants.MaxDistanceInGuideWirePassages, deviceId, 0);

        public Task<Result<ReturnCode>> SetMaxDistanceFromBoundaryWhenFollowingGuideWirePassagesAsync(int deviceId, int maxDistance) => Set(StorageConstants.MaxDistanceInGuideWirePassages, deviceId, maxDistance);

        /// <summary>
        /// Returns dynamic so that callers can compare the stored object with a string or an int,
        /// or cast it, without knowing its static type.
        /// </summary>
        private static dynamic Get(string key, int deviceId, object defaultValue)
        {
            return XamFormsStorage.GetPersistentValue(key + deviceId, defaultValue);
        }

        private static Task<Result<T>> GetResult<T>(string key, int deviceId, T defaultValue)
        {
            // The dynamic value is cast to T at run time. A stored value that is not a T therefore
            // fails the cast with an exception, so a key must be written with the same type it is
            // read as.
            return Task.FromResult(new Result<T>((T)Get(key, deviceId, defaultValue)));
        }

        private static Task<Result<ReturnCode>> Set(string key, int deviceId, object value)
        {
            // The key is built the same way as in Get, so each setter pairs with its getter
            // through the key name.
            XamFormsStorage.SetPersistentValue(key + deviceId, value);
            return Task.FromResult(new Result<ReturnCode>(ReturnCode.Ok));
        }
    }
}
