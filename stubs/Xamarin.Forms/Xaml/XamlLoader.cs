// Stand-in for Xamarin.Forms.Xaml: reads a page's embedded .xaml at run time and builds its element tree.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        private static readonly ConcurrentDictionary<Type, string> Sources = new ConcurrentDictionary<Type, string>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var xaml = Sources.GetOrAdd(callingType, FindXaml);
            new XamlLoader(view, callingType.Assembly).Load(XDocument.Parse(xaml, LoadOptions.SetLineInfo));
            return view;
        }

        /// <summary>
        /// Parses each embedded .xaml resource of the type's assembly in turn until one has a root
        /// x:Class equal to the type's full name, and throws when none matches. Xamarin.Forms finds
        /// the resource through the assembly's XamlResourceIdAttribute entries instead.
        /// </summary>
        private static string FindXaml(Type type)
        {
            var assembly = type.Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    var text = reader.ReadToEnd();
                    var root = XDocument.Parse(text).Root;
                    if ((string)root.Attribute(XamlLoader.X + "Class") == type.FullName)
                    {
                        return text;
                    }
                }
            }
            throw new XamlParseException($"No embedded XAML for {type.FullName}");
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            // Walks from the element up through each parent's NameScope and returns default(T)
            // when no scope holds the name. For an element outside any name scope, Xamarin.Forms
            // throws an InvalidOperationException.
            for (var current = element; current != null; current = current.Parent)
            {
                if (current.NameScope != null && current.NameScope.TryGetValue(name, out var found))
                {
                    return (T)found;
                }
            }
            return default(T);
        }
    }

    /// <summary>Builds objects from XAML: elements, attributes, property elements, content, templates, resources and markup extensions.</summary>
    public sealed class XamlLoader : IServiceProvider, IXamlTypeResolver
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        private const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        private static readonly ConcurrentDictionary<string, Type> TypeCache = new ConcurrentDictionary<string, Type>();

        private readonly object _root;
        private readonly Assembly _assembly;
        private readonly Dictionary<string, object> _names;
        private readonly List<object> _parents = new List<object>();
        private readonly List<Action> _deferred = new List<Action>();
        private XElement _context;

        public XamlLoader(object root, Assembly assembly, Dictionary<string, object> names = null)
        {
            _root = root;
            _assembly = assembly;
            _names = names ?? new Dictionary<string, object>();
            if (root is Element element && names == null)
            {
                element.NameScope = _names;
            }
        }

        public void Load(XDocument document)
        {
            Populate(_root, document.Root);
            foreach (var action in _deferred)
            {
                action();
            }
        }

        /// <summary>Builds one element (the content of a DataTemplate) with this loader's names and resources.</summary>
        internal object Build(XElement element, IEnumerable<object> parents)
        {
            _parents.AddRange(parents);
            var result = CreateObject(element);
            foreach (var action in _deferred)
            {
                action();
            }
            return result;
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(XamlLoader) || serviceType == typeof(IXamlTypeResolver))
            {
                return this;
            }
            return null;
        }

        public object FindName(string name)
        {
            if (_names.TryGetValue(name, out var found))
            {
                return found;
            }
            throw new ForwardReferenceException();
        }

        private class ForwardReferenceException : Exception
        {
        }

        public object FindResource(string key)
        {
            for (var i = _parents.Count - 1; i >= 0; i--)
            {
                var resources = (_parents[i] as VisualElement)?.ResourcesOrNull ?? (_parents[i] as Application)?.ResourcesOrNull ?? _parents[i] as ResourceDictionary;
                if (resources != null && resources.TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            object found = null;
            Application.Current?.ResourcesOrNull?.TryGetValue(key, out found);
            return found;
        }

        public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) =>
            TryResolve(qualifiedTypeName) ?? throw new XamlParseException($"Type {qualifiedTypeName} not found");

        private Type TryResolve(string qualifiedTypeName)
        {
            var colon = qualifiedTypeName.IndexOf(':');
            var prefix = colon < 0 ? "" : qualifiedTypeName.Substring(0, colon);
            var name = qualifiedTypeName.Substring(colon + 1);
            var ns = prefix == "" ? _context.GetDefaultNamespace() : _context.GetNamespaceOfPrefix(prefix);
            return ResolveType(ns?.NamespaceName ?? FormsNamespace, name);
        }

        private Type ResolveType(XName name) => ResolveType(name.NamespaceName, name.LocalName);

        private Type ResolveType(string xmlns, string name)
        {
            return TypeCache.GetOrAdd(xmlns + "|" + name, _ => FindType(xmlns, name));
        }

        private Type FindType(string xmlns, string name)
        {
            string[] namespaces;
            if (xmlns == FormsNamespace || xmlns == "")
            {
                namespaces = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml" };
            }
            else if (xmlns == X.NamespaceName)
            {
                // Only these five x: type names map to CLR types. Other names from the XAML 2009
                // set that Xamarin.Forms accepts, such as x:Int64, x:Char or x:TimeSpan, go on to
                // a Xamarin.Forms.Xaml lookup of that name or the name plus "Extension", and
                // resolve to null when neither exists.
                switch (name)
                {
                    case "String": return typeof(string);
                    case "Double": return typeof(double);
                    case "Int32": return typeof(int);
                    case "Boolean": return typeof(bool);
                    case "Object": return typeof(object);
                }
                namespaces = new[] { "Xamarin.Forms.Xaml" };
            }
            else
            {
                var clr = xmlns.Split(';')[0];
                clr = clr.Substring(clr.IndexOf(':') + 1);
                namespaces = new[] { clr };
            }
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            var named = xmlns.Split(';').Select(p => p.Trim()).Where(p => p.StartsWith("assembly=")).Select(p => new AssemblyName(p.Substring(9)));
            foreach (var reference in _assembly.GetReferencedAssemblies().Concat(named))
            {
                try
                {
                    assemblies.Add(Assembly.Load(reference));
                }
                catch (IOException)
                {
                }
            }
            foreach (var ns in namespaces)
            {
                foreach (var candidate in new[] { name, name + "Extension" })
                {
                    foreach (var assembly in assemblies.Distinct())
                    {
                        var type = assembly.GetType(ns + "." + candidate);
                        if (type != null)
                        {
                            return type;
                        }
                    }
                }
            }
            return null;
        }

        private object CreateObject(XElement element)
        {
            var type = ResolveType(element.Name) ?? throw Error(element, $"Unknown element {element.Name.LocalName}");
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().FirstOrDefault();
                var parents = _parents.ToList();
                var names = _names;
                var assembly = _assembly;
                var root = _root;
                return new DataTemplate(() => content == null ? null : new XamlLoader(root, assembly, new Dictionary<string, object>(names)).Build(content, parents));
            }
            if (type.IsPrimitive || type == typeof(string))
            {
                return XamlConvert.ConvertTo(element.Value.Trim(), type);
            }
            object instance;
            var arguments = element.Element(X + "Arguments");
            var targetType = (string)element.Attribute("TargetType");
            if (arguments != null)
            {
                var values = arguments.Elements().Select(CreateObject).ToArray();
                instance = Activator.CreateInstance(type, values);
            }
            else if (targetType != null && (type == typeof(Style) || type == typeof(Trigger)))
            {
                _context = element;
                instance = Activator.CreateInstance(type, Resolve(targetType));
            }
            else
            {
                instance = Activator.CreateInstance(type);
            }
            Populate(instance, element);
            if (instance is IMarkupExtension extension)
            {
                _context = element;
                return extension.ProvideValue(this);
            }
            return instance;
        }

        private void Populate(object target, XElement element)
        {
            _parents.Add(target);
            try
            {
                var name = (string)element.Attribute(X + "Name");
                if (name != null)
                {
                    _names[name] = target;
                }
                foreach (var attribute in element.Attributes())
                {
                    if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X || attribute.Name.LocalName == "TargetType" && (target is Style || target is Trigger))
                    {
                        continue;
                    }
                    SetAttribute(target, element, attribute);
                }
                foreach (var child in element.Elements())
                {
                    if (child.Name.Namespace == X)
                    {
                        continue;
                    }
                    if (child.Name.LocalName.Contains('.'))
                    {
                        SetPropertyElement(target, child);
                    }
                    else
                    {
                        AddContent(target, CreateObject(child), child);
                    }
                }
                var text = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                if (text.Length > 0 && !(target is string))
                {
                    AddContent(target, text, element);
                }
            }
            finally
            {
                _parents.RemoveAt(_parents.Count - 1);
            }
        }

        private void SetAttribute(object target, XElement element, XAttribute attribute)
        {
            var local = attribute.Name.LocalName;
            var value = attribute.Value;
            void Apply()
            {
                _context = element;
                if (target is Setter setter)
                {
                    SetSetter(setter, local, value);
                    return;
                }
                var dot = local.IndexOf('.');
                if (dot > 0)
                {
                    var prefix = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace().NamespaceName : attribute.Name.NamespaceName;
                    var owner = ResolveType(prefix, local.Substring(0, dot)) ?? throw Error(element, $"Unknown type in {local}");
                    var property = FindBindableProperty(owner, local.Substring(dot + 1)) ?? throw Error(element, $"Unknown attached property {local}");
                    SetBindable((BindableObject)target, property, ProvideValue(value));
                    return;
                }
                var eventInfo = target.GetType().GetEvent(local);
                if (eventInfo != null && !value.StartsWith("{"))
                {
                    var handler = _root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw Error(element, $"No handler {value}");
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, _root, handler));
                    return;
                }
                SetMember(target, local, ProvideValue(value), element);
            }
            try
            {
                Apply();
            }
            catch (ForwardReferenceException)
            {
                _deferred.Add(Apply);
            }
        }

        private void SetSetter(Setter setter, string local, string value)
        {
            var style = _parents.Take(_parents.Count - 1).LastOrDefault(p => p is Style || p is Trigger);
            var targetType = (style as Style)?.TargetType ?? (style as Trigger)?.TargetType;
            if (local == "Property")
            {
                setter.Property = FindBindableProperty(targetType, value) ?? throw new XamlParseException($"No property {value} on {targetType}");
            }
            else if (local == "Value")
            {
                var provided = ProvideValue(value);
                setter.Value = setter.Property != null ? XamlConvert.ConvertTo(provided, setter.Property.ReturnType) : provided;
            }
            else
            {
                SetMember(setter, local, value, null);
            }
        }

        private object ProvideValue(string value)
        {
            if (value.StartsWith("{}"))
            {
                return value.Substring(2);
            }
            if (!value.StartsWith("{"))
            {
                return value;
            }
            var position = 0;
            return ParseMarkup(value, ref position);
        }

        private object ParseMarkup(string text, ref int position)
        {
            position++;
            var nameStart = position;
            while (position < text.Length && !char.IsWhiteSpace(text[position]) && text[position] != '}' && text[position] != ',')
            {
                position++;
            }
            var typeName = text.Substring(nameStart, position - nameStart);
            var type = TryResolve(typeName + "Extension") ?? Resolve(typeName);
            var extension = Activator.CreateInstance(type);
            var first = true;
            while (position < text.Length && text[position] != '}')
            {
                if (text[position] == ',' || char.IsWhiteSpace(text[position]))
                {
                    position++;
                    continue;
                }
                string key = null;
                var start = position;
                while (position < text.Length && text[position] != '=' && text[position] != ',' && text[position] != '}' && text[position] != '{')
                {
                    position++;
                }
                if (position < text.Length && text[position] == '=')
                {
                    key = text.Substring(start, position - start).Trim();
                    position++;
                    while (char.IsWhiteSpace(text[position]))
                    {
                        position++;
                    }
                }
                else
                {
                    position = start;
                }
                object argument;
                if (text[position] == '{')
                {
                    argument = ParseMarkup(text, ref position);
                    position++;
                }
                else
                {
                    var builder = new StringBuilder();
                    var quoted = text[position] == '\'';
                    if (quoted)
                    {
                        position++;
                    }
                    while (position < text.Length && (quoted ? text[position] != '\'' : text[position] != ',' && text[position] != '}'))
                    {
                        if (text[position] == '\\' && position + 1 < text.Length)
                        {
                            position++;
                        }
                        builder.Append(text[position]);
                        position++;
                    }
                    if (quoted)
                    {
                        position++;
                    }
                    argument = quoted ? builder.ToString() : builder.ToString().Trim();
                }
                if (key == null)
                {
                    if (!first)
                    {
                        throw new XamlParseException($"Only the first argument may be positional: {text}");
                    }
                    key = type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name ?? throw new XamlParseException($"{typeName} takes no positional argument");
                }
                first = false;
                SetMember(extension, key, argument, null);
            }
            return ((IMarkupExtension)extension).ProvideValue(this);
        }

        internal static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var field = current.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(BindableProperty))
                {
                    return (BindableProperty)field.GetValue(null);
                }
            }
            return null;
        }

        private static void SetBindable(BindableObject target, BindableProperty property, object value)
        {
            if (value is BindingBase binding)
            {
                target.SetBinding(property, binding);
            }
            else
            {
                target.SetValue(property, value);
            }
        }

        private void SetMember(object target, string name, object value, XElement element)
        {
            if (target is BindableObject bindable)
            {
                var bindableProperty = FindBindableProperty(target.GetType(), name);
                if (bindableProperty != null)
                {
                    SetBindable(bindable, bindableProperty, value);
                    return;
                }
            }
            var property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
                ?? throw Error(element, $"No property {name} on {target.GetType().Name}");
            if (property.CanWrite)
            {
                property.SetValue(target, XamlConvert.ConvertTo(value, property.PropertyType));
            }
            else if (property.GetValue(target) is IList list)
            {
                foreach (var item in (IEnumerable)XamlConvert.ConvertTo(value, typeof(IList<string>)))
                {
                    list.Add(item);
                }
            }
            else
            {
                throw Error(element, $"Property {name} is read-only");
            }
        }

        private void SetPropertyElement(object target, XElement child)
        {
            var dot = child.Name.LocalName.IndexOf('.');
            var owner = ResolveType(child.Name.NamespaceName, child.Name.LocalName.Substring(0, dot));
            var name = child.Name.LocalName.Substring(dot + 1);
            var elements = child.Elements().ToList();
            if (owner != null && !owner.IsInstanceOfType(target))
            {
                var attached = FindBindableProperty(owner, name) ?? throw Error(child, $"Unknown attached property {child.Name.LocalName}");
                SetBindable((BindableObject)target, attached, CreateObject(elements.Single()));
                return;
            }
            var property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
                ?? throw Error(child, $"No property {name} on {target.GetType().Name}");
            var existing = property.GetValue(target);
            if (existing is ResourceDictionary resources)
            {
                foreach (var element in elements)
                {
                    var item = CreateObject(element);
                    if (item is ResourceDictionary nested)
                    {
                        foreach (var pair in nested)
                        {
                            resources[pair.Key] = pair.Value;
                        }
                    }
                    else
                    {
                        AddResource(resources, item, element);
                    }
                }
                return;
            }
            var values = new List<object>();
            _parents.Add(target);
            try
            {
                values.AddRange(elements.Select(CreateObject));
            }
            finally
            {
                _parents.RemoveAt(_parents.Count - 1);
            }
            if (existing is IList list && !(values.Count == 1 && values[0] is IList && property.CanWrite))
            {
                foreach (var item in values)
                {
                    list.Add(item);
                }
                return;
            }
            SetMember(target, name, values.Count == 0 ? child.Value.Trim() : values.Single(), child);
        }

        private static void AddResource(ResourceDictionary resources, object item, XElement element)
        {
            var key = (string)element.Attribute(X + "Key");
            if (key == null && item is Style style)
            {
                resources.Add(style);
            }
            else
            {
                // The indexer silently replaces an earlier resource with the same x:Key. Adding a
                // duplicate key to a Xamarin.Forms ResourceDictionary throws an ArgumentException.
                resources[key ?? throw Error(element, "A resource needs x:Key")] = item;
            }
        }

        private void AddContent(object target, object content, XElement element)
        {
            if (target is ResourceDictionary resources)
            {
                AddResource(resources, content, element);
                return;
            }
            var contentName = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            if (contentName == null)
            {
                if (target is IList directList)
                {
                    directList.Add(content);
                    return;
                }
                throw Error(element, $"{target.GetType().Name} has no content property");
            }
            var property = target.GetType().GetProperty(contentName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (property.GetValue(target) is IList list && !(content is IList))
            {
                list.Add(XamlConvert.ConvertTo(content, ItemType(list)));
                return;
            }
            SetMember(target, contentName, content, element);
        }

        private static Type ItemType(IList list)
        {
            var generic = list.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            return generic?.GetGenericArguments()[0] ?? typeof(object);
        }

        private static XamlParseException Error(XElement element, string message)
        {
            var line = (element as System.Xml.IXmlLineInfo)?.LineNumber ?? 0;
            return new XamlParseException(line > 0 ? $"Line {line}: {message}" : message);
        }
    }
}
