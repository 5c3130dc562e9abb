/*
 * XAML markup extension that looks Text up as a key in the AppLanguage resources. It falls back to
 * the key itself when no string is found or the lookup throws, and then replaces _BRAND_ with the
 * brand name. The culture comes from AppLanguage.Culture only on iOS and Android. On other
 * platforms ci stays null and ResourceManager uses the current UI culture.
 */
using ApplicationModels.Translation;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.MarkupExtensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public TranslateExtension()
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                ci = ApplicationModels.Translation.AppLanguage.Culture;
            }
        }

        private readonly CultureInfo ci;
        private const string ResourceId = "ApplicationModels.Translation.AppLanguage";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            try
            {
                string translation = ResMgr.Value.GetString(Text, ci);
                if (translation == null)
                {
                    translation = Text;
                }
                translation = ReplaceBrandsConstants(translation);
                return translation;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // On any lookup failure, such as a missing resource set, the exception is written
                // to the console and the raw key is shown, without brand replacement.
                return Text;
            }
        }

        private string ReplaceBrandsConstants(string translation)
        {
            if (string.IsNullOrEmpty(translation))
                return translation;

            string brand = "Lanvovo";

            return translation.Replace("_BRAND_", brand);
        }

        /// <summary>
        /// The Lazy wrapper is static, so every instance shares one ResourceManager, created only
        /// on the first translation.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(ApplicationModels.Translation.AppLanguage).GetTypeInfo().Assembly));
    }
}
