namespace ObreNex.Constants
{
    /// <summary>The MessagingCenter messages between the battery settings tabs.</summary>
    public static class MessageCenterMessageNames
    {
        /// <summary>
        /// Each value equals its own member name.
        /// </summary>
        public const string MESSAGE_GOTO_TOOLSPAGE = nameof(MESSAGE_GOTO_TOOLSPAGE);
        public const string MESSAGE_SET_TOOLSLIST_DATA = nameof(MESSAGE_SET_TOOLSLIST_DATA);
    }
}
