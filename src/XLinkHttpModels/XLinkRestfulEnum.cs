/*
 * Nests the REST enums in one static class, so they are named as XLinkRestfulEnum.Name. No member
 * has an explicit value, so each member's number is its position counted from zero. Reordering or
 * inserting members therefore changes the number sent for them.
 */
namespace XLinkHttpModels
{
    /// <summary>
    /// The enums of the Xlink REST models. They travel as numbers; only the members the code names are listed.
    /// </summary>
    public static class XLinkRestfulEnum
    {
        /// <summary>
        /// OTHER is 0, ANDROID is 1 and IOS is 2.
        /// </summary>
        public enum UserSource
        {
            OTHER,
            ANDROID,
            IOS
        }

        /// <summary>
        /// RW is 0, which is also default(DeviceAuthority).
        /// </summary>
        public enum DeviceAuthority
        {
            RW
        }

        public enum DeviceSubscribeRole
        {
        }

        public enum SubscribeSource
        {
        }

        public enum ShareStatus
        {
        }

        public enum ShareMode
        {
        }

        public enum OauthVersion
        {
        }

        public enum OperateSystem
        {
        }

        public enum UserStatus
        {
        }

        public enum MessageType
        {
        }

        public enum MessageInformType
        {
        }

        public enum LocalLang
        {
        }

        public enum StatisticFineness
        {
        }

        public enum StatisticMode
        {
        }

        public enum DataPointSource
        {
        }

        public enum CreatorType
        {
        }

        public enum Sort
        {
        }

        public enum PluginRole
        {
        }
    }
}
