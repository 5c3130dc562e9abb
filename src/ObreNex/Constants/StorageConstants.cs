/*
 * Names the keys under which the repositories store their values. Each constant is set with
 * nameof, so its text is exactly its identifier: renaming a constant changes the key, and values
 * saved under the old name are no longer found. Several keys are prefixes that the repositories
 * join to a MAC address or a mower id. BatteryInfo with a battery address gives one entry per
 * battery, and AlarmSetting with device 7 gives AlarmSetting7.
 */
namespace ObreNex.Constants
{
    /// <summary>
    /// The keys of the values the repositories keep in the application's persistent properties.
    /// </summary>
    public static class StorageConstants
    {
        public const string UserName = nameof(UserName);
        public const string PrefKeyAccessToken = nameof(PrefKeyAccessToken);
        public const string PrefKeyAccount = nameof(PrefKeyAccount);
        public const string PrefKeyAuthCode = nameof(PrefKeyAuthCode);
        public const string PrefKeyCorpId = nameof(PrefKeyCorpId);
        public const string PrefTokenTime = nameof(PrefTokenTime);
        public const string PrefLastLoginTime = nameof(PrefLastLoginTime);
        public const string PrefKeyUserId = nameof(PrefKeyUserId);
        public const string PrefKeyRefreshToken = nameof(PrefKeyRefreshToken);
        public const string PrefPassword = nameof(PrefPassword);
        public const string CurrentEnvironment = nameof(CurrentEnvironment);
        /// <summary>
        /// RegistrationRepository uses this key in SecureStorage, not in the persistent properties
        /// that hold the keys around it.
        /// </summary>
        public const string RegistrationInfo = nameof(RegistrationInfo);
        public const string AcceptUserInformation = nameof(AcceptUserInformation);
        public const string ConsentInfo = nameof(ConsentInfo);
        public const string AcceptEula = nameof(AcceptEula);
        public const string UserInfoStoredInBackend = nameof(UserInfoStoredInBackend);
        public const string UserConsentStoredInBackend = nameof(UserConsentStoredInBackend);
        /// <summary>
        /// MowerState and every key below it are used as prefixes joined to a device id or MAC
        /// address, rather than as whole keys.
        /// </summary>
        public const string MowerState = nameof(MowerState);
        public const string BatteryInfo = nameof(BatteryInfo);
        public const string WeekTimers = nameof(WeekTimers);
        public const string AlarmSetting = nameof(AlarmSetting);
        public const string GeofenceCenterPointSetting = nameof(GeofenceCenterPointSetting);
        public const string GeofenceCenterPoint = nameof(GeofenceCenterPoint);
        public const string GeofenceCenterRadius = nameof(GeofenceCenterRadius);
        public const string PinProtectionSetting = nameof(PinProtectionSetting);
        public const string RainSensorSetting = nameof(RainSensorSetting);
        public const string StartingPointSetting = nameof(StartingPointSetting);
        public const string UseWireSetting = nameof(UseWireSetting);
        public const string MaxDistanceToFindChargingStation = nameof(MaxDistanceToFindChargingStation);
        public const string MaxDistanceInGuideWirePassages = nameof(MaxDistanceInGuideWirePassages);
    }
}
