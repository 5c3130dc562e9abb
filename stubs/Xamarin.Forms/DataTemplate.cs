// Stand-in for Xamarin.Forms: data templates.
using System;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        private readonly Func<object> _loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            _loadTemplate = loadTemplate;
        }

        public object CreateContent() => _loadTemplate?.Invoke();
    }
}
