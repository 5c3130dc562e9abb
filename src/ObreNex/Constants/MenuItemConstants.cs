/*
 * Gives the main menu's item titles as properties that read AppLanguage on each access, so a title
 * follows the current language instead of being fixed when the class loads.
 */
using ApplicationModels.Translation;

namespace ObreNex.Constants
{
    /// <summary>The titles of the main menu's items.</summary>
    public static class MenuItemConstants
    {
        public static string HomeTitle => AppLanguage.MenuHome;
        public static string AccountTitle => AppLanguage.MenuAccount;
        public static string WizardTitle => AppLanguage.InstallationWizardHeading;
        public static string AboutTitle => AppLanguage.MenuAbout;
        public static string DeveloperTitle => AppLanguage.MenuDeveloper;
        public static string LogoutTitle => AppLanguage.MenuLogout;
    }
}
