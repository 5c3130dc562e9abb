/*
 * Turns a mower error event id into the message for an error dialog.
 */
using ApplicationModels.Translation;
using ObreNex.Enums;

namespace ObreNex.Helpers
{
    /// <summary>The text of a mower error event: AppLanguage's MowerError{id}, else ErrorEventHelperUnknown.</summary>
    public static class ErrorEventHelper
    {
        public static ErrorEventInfo GetMessageFromEventId(int eventId)
        {
            // The resource name is built from the id, so event 12 looks up MowerError12 in
            // AppLanguage.Culture. ResourceManager returns null for a missing name, and the
            // unknown-error text is used instead.
            var message = AppLanguage.ResourceManager.GetString("MowerError" + eventId, AppLanguage.Culture);
            return new ErrorEventInfo
            {
                ErrorMessage = message ?? AppLanguage.ErrorEventHelperUnknown,
                DialogType = DialogType.Error
            };
        }
    }

    public class ErrorEventInfo
    {
        public string ErrorMessage { get; set; }

        public DialogType DialogType { get; set; }
    }
}
