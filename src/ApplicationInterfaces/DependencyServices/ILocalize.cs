/*
 * Platform localization contract: reads the current culture as CultureInfo and applies a locale.
 */
namespace ApplicationInterfaces.DependencyServices
{
    using System.Globalization;

    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale();
    }
}
