/*
 * Opens the dialog page by navigation and passes its content as navigation parameters.
 */
using System.Threading.Tasks;
using ObreNex.Constants;
using ObreNex.Enums;
using Prism.Navigation;

namespace ObreNex.Helpers
{
    /// <summary>
    /// Shows the app's dialog (PopUpDialogPage). When it closes, the caller's view model is navigated back to with
    /// "isCanceled" and, if one was given, "operation".
    /// </summary>
    public static class PopupDialogHelper
    {
        /// <summary>
        /// Shorthand for an information dialog with the default OK text and no Cancel button, which
        /// passes the given operation along.
        /// </summary>
        public static Task ShowModal(INavigationService navigationService, string header, string text, string operation)
        {
            return ShowModal(navigationService, header, text, DialogType.Information, null, operation);
        }

        public static async Task ShowModal(INavigationService navigationService, string header, string text,
            DialogType dialogType = DialogType.Error, string okText = null, string operation = null,
            bool showCancel = false, DialogBtnImageSet imageSet = DialogBtnImageSet.None)
        {
            // All six settings are always sent, even a null okText, so the dialog page receives
            // every one of these keys.
            var parameters = new NavigationParameters
            {
                { "header", header },
                { "text", text },
                { "dialogType", dialogType },
                { "okText", okText },
                { "showCancel", showCancel },
                { "imageSet", imageSet }
            };
            // The operation key is present only when the caller supplied one.
            if (operation != null) parameters.Add("operation", operation);
            await navigationService.NavigateAsync(PageNames.PopUpDialogPage, parameters);
        }
    }
}
