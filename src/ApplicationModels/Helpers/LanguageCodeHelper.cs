/*
 * Turns the app's current UI language into the code expected by the sign-up request's localLang
 * field. A fixed table maps two-letter ISO names, and anything it does not list falls back to
 * "en-us".
 */
using ApplicationModels.Translation;

namespace ApplicationModels.Helpers
{
    public static class LanguageCodeHelper
    {
        public static string TwoLetterIsoToXlinkLocalLangCode(string twoLetterIsoCode)
        {
            // Matching is exact and case-sensitive, and a null code matches no case, so "EN", "DE"
            // and null all reach the default "en-us".
            switch (twoLetterIsoCode)
            {
                case "zh": return "zh-cn";
                case "en": return "en-us";
                case "sv": return "se";
                case "da": return "dk";
                case "cs": return "cz";
                case "sl": return "si";
                case "de": return "de";
                case "fr": return "fr";
                case "nl": return "nl";
                case "it": return "it";
                case "fi": return "fi";
                // Both Norwegian codes share one result: "nb" and "no" each give "no".
                case "nb":
                case "no": return "no";
                case "pl": return "pl";
                case "es": return "es";
                case "pt": return "pt";
                case "sk": return "sk";
                case "hr": return "hr";
                case "hu": return "hu";
                case "ro": return "ro";
                case "bg": return "bg";
                case "ru": return "ru";
                default: return "en-us";
            }
        }

        public static string GetXlinkLocalLangCode()
        {
            return TwoLetterIsoToXlinkLocalLangCode(AppLanguage.Culture.TwoLetterISOLanguageName);
        }
    }
}
