// Stand-in for Xamarin.Forms: bindable properties, bindable objects and bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public static readonly object UnsetValue = new object();

        public string PropertyName { get; private set; }

        public Type ReturnType { get; private set; }

        public Type DeclaringType { get; private set; }

        public object DefaultValue { get; private set; }

        public BindingMode DefaultBindingMode { get; private set; }

        public bool IsAttached { get; private set; }

        internal BindingPropertyChangedDelegate PropertyChanged { get; private set; }

        internal CreateDefaultValueDelegate DefaultValueCreator { get; private set; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            object coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType)
            {
                defaultValue = Activator.CreateInstance(returnType);
            }
            // validateValue, propertyChanging and coerceValue are taken but never kept or called,
            // unlike Xamarin.Forms, which throws ArgumentException for a value the validator
            // rejects and runs the changing and coerce callbacks on each set.
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DeclaringType = declaringType,
                DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                PropertyChanged = propertyChanged,
                DefaultValueCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            object coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            var property = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
            property.IsAttached = true;
            return property;
        }

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        private readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        private readonly Dictionary<BindableProperty, BindingBase> _bindings = new Dictionary<BindableProperty, BindingBase>();
        private object _bindingContext;
        private bool _bindingContextSetExplicitly;

        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public event EventHandler BindingContextChanged;

        /// <summary>Raised on every property change of any bindable object: the console platform redraws after it.</summary>
        public static event Action AnyChange;

        public object BindingContext
        {
            get => _bindingContext;
            set
            {
                _bindingContextSetExplicitly = value != null;
                SetBindingContext(value);
            }
        }

        internal void SetInheritedBindingContext(object value)
        {
            if (_bindingContextSetExplicitly)
            {
                return;
            }
            SetBindingContext(value);
        }

        private void SetBindingContext(object value)
        {
            if (ReferenceEquals(_bindingContext, value))
            {
                return;
            }
            OnPropertyChanging(nameof(BindingContext));
            _bindingContext = value;
            foreach (var binding in new List<BindingBase>(_bindings.Values))
            {
                binding.Apply(value);
            }
            OnBindingContextChanged();
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        public object GetValue(BindableProperty property)
        {
            if (property == BindingContextProperty)
            {
                return BindingContext;
            }
            if (_values.TryGetValue(property, out var value))
            {
                return value;
            }
            if (property.DefaultValueCreator != null)
            {
                value = property.DefaultValueCreator(this);
                _values[property] = value;
                return value;
            }
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value)
        {
            SetValueCore(property, value, true);
        }

        public void ClearValue(BindableProperty property)
        {
            SetValueCore(property, property.DefaultValue, true);
            _values.Remove(property);
        }

        internal void SetValueFromBinding(BindableProperty property, object value)
        {
            SetValueCore(property, value, false);
        }

        private void SetValueCore(BindableProperty property, object value, bool fromUser)
        {
            if (property == BindingContextProperty)
            {
                BindingContext = value;
                return;
            }
            value = XamlConvert.ConvertTo(value, property.ReturnType);
            var oldValue = GetValue(property);
            if (Equals(oldValue, value) && _values.ContainsKey(property))
            {
                return;
            }
            OnPropertyChanging(property.PropertyName);
            _values[property] = value;
            // the source of a two-way binding has the new value before the element's own change handlers run
            if (_bindings.TryGetValue(property, out var binding))
            {
                var mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
                if (mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource)
                {
                    binding.PushBack(value);
                }
                else if (fromUser && mode != BindingMode.TwoWay)
                {
                    // A local value replaces a one-way binding, as in the real framework.
                    binding.Unapply();
                    _bindings.Remove(property);
                }
            }
            property.PropertyChanged?.Invoke(this, oldValue, value);
            OnPropertyChanged(property.PropertyName);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (_bindings.TryGetValue(targetProperty, out var old))
            {
                old.Unapply();
            }
            _bindings[targetProperty] = binding;
            binding.Attach(this, targetProperty);
            binding.Apply(BindingContext);
        }

        public void RemoveBinding(BindableProperty targetProperty)
        {
            if (_bindings.TryGetValue(targetProperty, out var old))
            {
                old.Unapply();
                _bindings.Remove(targetProperty);
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            AnyChange?.Invoke();
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }

    public abstract class BindingBase
    {
        /// <summary>
        /// Xamarin.Forms throws InvalidOperationException when Mode or StringFormat is changed
        /// after the binding has been applied; these setters allow it at any time.
        /// </summary>
        public BindingMode Mode { get; set; }

        public string StringFormat { get; set; }

        public object FallbackValue { get; set; }

        public object TargetNullValue { get; set; }

        internal abstract void Attach(BindableObject target, BindableProperty property);

        internal abstract void Apply(object bindingContext);

        internal abstract void Unapply();

        internal abstract void PushBack(object value);
    }

    public sealed class Binding : BindingBase
    {
        private BindableObject _target;
        private BindableProperty _property;
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private object _context;
        private bool _pushing;

        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public object Source { get; set; }

        internal override void Attach(BindableObject target, BindableProperty property)
        {
            _target = target;
            _property = property;
        }

        private BindingMode EffectiveMode => Mode == BindingMode.Default ? _property.DefaultBindingMode : Mode;

        internal override void Apply(object bindingContext)
        {
            Unsubscribe();
            _context = Source ?? bindingContext;
            // Xamarin.Forms writes the target's current value to the source when a
            // one-way-to-source binding is applied; this stub writes nothing until the target
            // property next changes.
            if (EffectiveMode == BindingMode.OneWayToSource)
            {
                return;
            }
            Refresh();
        }

        private void Refresh()
        {
            Unsubscribe();
            var value = Resolve(_context, EffectiveMode != BindingMode.OneTime, out var resolved);
            if (!resolved)
            {
                value = FallbackValue ?? _property.DefaultValue;
            }
            else
            {
                if (value == null && TargetNullValue != null)
                {
                    value = TargetNullValue;
                }
                if (Converter != null)
                {
                    value = Converter.Convert(value, _property.ReturnType, ConverterParameter, CultureInfo.CurrentUICulture);
                }
                if (StringFormat != null)
                {
                    value = string.Format(StringFormat, value);
                }
            }
            _pushing = true;
            try
            {
                _target.SetValueFromBinding(_property, value);
            }
            finally
            {
                _pushing = false;
            }
        }

        /// <summary>The value the path reads from a given source, without listening to it.</summary>
        internal object ValueFor(object source) => Resolve(source, false, out _);

        private static string[] Parts(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".")
            {
                return Array.Empty<string>();
            }
            return path.Trim().Split('.');
        }

        private object Resolve(object context, bool subscribe, out bool resolved)
        {
            object current = context;
            resolved = true;
            foreach (var part in Parts(Path))
            {
                if (current == null)
                {
                    resolved = false;
                    return null;
                }
                if (subscribe && current is INotifyPropertyChanged notifying)
                {
                    var name = part;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            PlatformServices.OnMainThread(Refresh);
                        }
                    };
                    notifying.PropertyChanged += handler;
                    _subscriptions.Add((notifying, handler));
                }
                current = ReadMember(current, part, out var found);
                if (!found)
                {
                    resolved = false;
                    return null;
                }
            }
            return current;
        }

        private static object ReadMember(object obj, string part, out bool found)
        {
            found = true;
            string index = null;
            var bracket = part.IndexOf('[');
            if (bracket >= 0)
            {
                index = part.Substring(bracket + 1).TrimEnd(']');
                part = part.Substring(0, bracket);
            }
            if (part.Length > 0)
            {
                var property = obj.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                if (property == null)
                {
                    found = false;
                    return null;
                }
                obj = property.GetValue(obj);
            }
            if (index != null && obj != null)
            {
                var indexer = obj.GetType().GetProperty("Item");
                var type = indexer.GetIndexParameters()[0].ParameterType;
                obj = indexer.GetValue(obj, new[] { XamlConvert.ConvertTo(index, type) });
            }
            return obj;
        }

        internal override void Unapply()
        {
            Unsubscribe();
        }

        private void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions)
            {
                source.PropertyChanged -= handler;
            }
            _subscriptions.Clear();
        }

        internal override void PushBack(object value)
        {
            if (_pushing || _context == null)
            {
                return;
            }
            var parts = Parts(Path);
            if (parts.Length == 0)
            {
                return;
            }
            object owner = _context;
            for (var i = 0; i < parts.Length - 1 && owner != null; i++)
            {
                owner = ReadMember(owner, parts[i], out _);
            }
            if (owner == null)
            {
                return;
            }
            var property = owner.GetType().GetProperty(parts[parts.Length - 1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (property == null || !property.CanWrite)
            {
                return;
            }
            if (Converter != null)
            {
                value = Converter.ConvertBack(value, property.PropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
            }
            property.SetValue(owner, XamlConvert.ConvertTo(value, property.PropertyType));
        }
    }
}
