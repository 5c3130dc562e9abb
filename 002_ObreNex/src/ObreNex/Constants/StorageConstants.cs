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
    }
}
