/*
 * XAML markup extension that loads Source as an embedded image resource from the assembly
 * containing LanvovoClass. A null Source gives no image instead of an error.
 */
using Lanvovo;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.MarkupExtensions
{
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            return ImageSource.FromResource(Source, typeof(LanvovoClass).GetTypeInfo().Assembly);
        }
    }
}
