// Stand-in for Xamarin.Forms' type converters: turns XAML attribute strings and bound values into property values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public static class XamlConvert
    {
        public static object ConvertTo(object value, Type type)
        {
            if (type == null || type == typeof(object))
            {
                return value;
            }
            var nullable = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                return type.IsValueType && nullable == null ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            type = nullable ?? type;
            if (value is string text)
            {
                return FromString(text.Trim(), type);
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            if (type.IsEnum && value is IConvertible)
            {
                return Enum.ToObject(type, value);
            }
            var implicitOperator = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOperator != null)
            {
                return implicitOperator.Invoke(null, new[] { value });
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            return value;
        }

        private static double[] Numbers(string text) =>
            text.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();

        private static object FromString(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                var flags = text.Split(new[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(p => Convert.ToInt64(Enum.Parse(type, p.Trim(), true)));
                return Enum.ToObject(type, flags.Aggregate(0L, (a, b) => a | b));
            }
            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (type == typeof(double) && Enum.TryParse<NamedSize>(text, out var namedSize) && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                return NamedSizes.Of(namedSize);
            }
            if (type == typeof(Color))
            {
                if (text.StartsWith("#"))
                {
                    return Color.FromHex(text);
                }
                // This stub's Color has only Default, Transparent, Black and White as named
                // properties. A name such as "Red" therefore reaches FromHex, which doubles each
                // character to "RReedd", fails the hex parse and returns Color.Default.
                // Xamarin.Forms' colour converter knows the full set of named colours and throws
                // on text it cannot read.
                var namedColor = typeof(Color).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                return namedColor != null ? namedColor.GetValue(null) : Color.FromHex(text);
            }
            var named = type.GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named != null && named.PropertyType == type)
            {
                return named.GetValue(null);
            }
            if (type == typeof(Thickness))
            {
                var n = Numbers(text);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                {
                    return GridLength.Auto;
                }
                return text.EndsWith("*")
                    ? new GridLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star)
                    : new GridLength(double.Parse(text, CultureInfo.InvariantCulture), GridUnitType.Absolute);
            }
            if (type == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                rows.AddRange(text.Split(',').Select(p => new RowDefinition { Height = (GridLength)FromString(p.Trim(), typeof(GridLength)) }));
                return rows;
            }
            if (type == typeof(LayoutOptions))
            {
                return typeof(LayoutOptions).GetField(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
            }
            if (type.IsAssignableFrom(typeof(List<string>)))
            {
                return text.Split(',').Select(p => p.Trim()).ToList();
            }
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string), typeof(IFormatProvider) }, null);
            if (parse != null)
            {
                return parse.Invoke(null, new object[] { text, CultureInfo.InvariantCulture });
            }
            var implicitOperator = type.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (implicitOperator != null)
            {
                return implicitOperator.Invoke(null, new object[] { text });
            }
            throw new FormatException($"Cannot convert '{text}' to {type.Name}");
        }
    }
}
