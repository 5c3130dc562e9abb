// Stand-in for Xamarin.Forms.Xaml: markup extensions and the attributes the code-behind files use.
using System;
using System.Reflection;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    [ContentProperty("Path")]
    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = ".";

        public BindingMode Mode { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public string StringFormat { get; set; }

        public object Source { get; set; }

        public object FallbackValue { get; set; }

        public object TargetNullValue { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source)
            {
                FallbackValue = FallbackValue,
                TargetNullValue = TargetNullValue
            };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty("Key")]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var loader = (XamlLoader)serviceProvider.GetService(typeof(XamlLoader));
            return loader.FindResource(Key) ?? throw new XamlParseException($"StaticResource not found for key {Key}");
        }
    }

    [ContentProperty("Member")]
    public class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var resolver = (IXamlTypeResolver)serviceProvider.GetService(typeof(IXamlTypeResolver));
            var dot = Member.LastIndexOf('.');
            var type = resolver.Resolve(Member.Substring(0, dot), serviceProvider);
            var name = Member.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null)
            {
                return field.GetValue(null);
            }
            var property = type.GetProperty(name, flags);
            if (property != null)
            {
                return property.GetValue(null);
            }
            throw new XamlParseException($"No static member {Member}");
        }
    }

    /// <summary>The value for the platform the app runs on (the console plays Android).</summary>
    public class OnPlatformExtension : IMarkupExtension
    {
        public object Android { get; set; }

        public object iOS { get; set; }

        public object UWP { get; set; }

        /// <summary>
        /// Any platform other than iOS and UWP takes the Android value, and a value left unset
        /// gives null. The Xamarin.Forms extension also has a Default property and further
        /// platforms, and it falls back to Default.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS: return iOS;
                case Device.UWP: return UWP;
                default: return Android;
            }
        }
    }

    [ContentProperty("Name")]
    public class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var loader = (XamlLoader)serviceProvider.GetService(typeof(XamlLoader));
            return loader.FindName(Name);
        }
    }
}
