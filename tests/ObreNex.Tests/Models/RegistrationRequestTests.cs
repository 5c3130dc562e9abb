/*
 * Checks how two-letter language codes map to the cloud's local language codes. It also checks how
 * a registration becomes its request, with the source taken from the platform text and the
 * language taken from the app culture.
 */
using System.Globalization;
using ApplicationModels.Helpers;
using ApplicationModels.Mapper;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using Xunit;

namespace ObreNex.Tests.Models
{
    public class RegistrationRequestTests
    {
        /// <summary>
        /// A code with no entry of its own, such as ja here, gives en-us.
        /// </summary>
        [Theory]
        [InlineData("sv", "se")]
        [InlineData("de", "de")]
        [InlineData("ja", "en-us")]
        public void TwoLetterIsoCode_GivesXlinkLocalLang(string isoCode, string localLang)
        {
            Assert.Equal(localLang, LanguageCodeHelper.TwoLetterIsoToXlinkLocalLangCode(isoCode));
        }

        // source: OTHER 0, ANDROID 1, IOS 2; the platform must be spelt as the enum member
        [Theory]
        [InlineData("ANDROID", 1)]
        [InlineData("IOS", 2)]
        [InlineData("Android", 0)]
        public void ToRequest_TakesSourceFromPlatformAndLanguageFromCulture(string platform, int source)
        {
            // Culture is static app state. The da-DK culture gives dk, not its two-letter code da.
            AppLanguage.Culture = new CultureInfo("da-DK");
            var user = new RegistrationDto { Email = "anna@example.com", Name = "Anna", Password = "Secret1", Platform = platform };

            var request = user.ToRequest("corp-1");

            // The corp id in the request is the argument passed to ToRequest.
            Assert.Equal((source, "dk", "corp-1"), (request.source, request.localLang, request.corpId));
            Assert.Equal(("anna@example.com", "Anna", "Secret1"), (request.email, request.nickname, request.password));
        }
    }
}
