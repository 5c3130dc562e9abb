// Stand-in for Xamarin.Forms: data templates and template selectors.
using System;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        private readonly Func<object> _loadTemplate;

        internal DataTemplate()
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            _loadTemplate = loadTemplate;
        }

        /// <summary>
        /// Without a loader this gives null, unlike Xamarin.Forms, which throws.
        /// </summary>
        public object CreateContent() => _loadTemplate?.Invoke();

        /// <summary>The content for one item: a selector first picks the template.</summary>
        internal static object CreateFor(DataTemplate template, object item, BindableObject container) =>
            (template is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : template)?.CreateContent();
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        protected DataTemplateSelector()
        {
        }

        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }
}
