// Stand-in for Xamarin.Forms: data templates.
using System;

namespace Xamarin.Forms
{
    public class ElementTemplate
    {
        private readonly Func<object> _loadTemplate;

        internal ElementTemplate(Func<object> loadTemplate)
        {
            _loadTemplate = loadTemplate;
        }

        public object CreateContent() => _loadTemplate?.Invoke();
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate)
        {
        }

        public DataTemplate(Type type) : base(() => Activator.CreateInstance(type))
        {
        }
    }
}
