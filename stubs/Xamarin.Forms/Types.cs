// Stand-in for Xamarin.Forms: colours, thickness, layout options, image sources, styles and resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        private readonly bool _isDefault;

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r);
            G = Clamp(g);
            B = Clamp(b);
            A = Clamp(a);
            _isDefault = false;
        }

        public Color(double r, double g, double b) : this(r, g, b, 1)
        {
        }

        private Color(bool isDefault)
        {
            R = G = B = A = -1;
            _isDefault = isDefault;
        }

        private static double Clamp(double value) => Math.Min(1, Math.Max(0, value));

        public double R { get; }

        public double G { get; }

        public double B { get; }

        public double A { get; }

        public bool IsDefault => _isDefault;

        public static Color Default => new Color(true);
        public static Color Transparent => new Color(1, 1, 1, 0);
        public static Color Black => FromRgb(0, 0, 0);
        public static Color White => FromRgb(255, 255, 255);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255d, g / 255d, b / 255d);

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255d, g / 255d, b / 255d, a / 255d);

        /// <summary>Reads RGB, ARGB, RRGGBB or AARRGGBB, with or without '#'.</summary>
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = "";
                foreach (var c in hex)
                {
                    expanded += new string(c, 2);
                }
                hex = expanded;
            }
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
            {
                return Default;
            }
            return FromRgba((int)(argb >> 16) & 0xFF, (int)(argb >> 8) & 0xFF, (int)argb & 0xFF, (int)(argb >> 24) & 0xFF);
        }

        public bool Equals(Color other) => _isDefault == other._isDefault && R == other.R && G == other.G && B == other.B && A == other.A;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(_isDefault, R, G, B, A);

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        /// <summary>
        /// Gives "#AARRGGBB" in invariant hex, such as "#FF000000" for Black, or the word
        /// "Default". Xamarin.Forms' Color.ToString instead lists the components, as "[Color: A=1,
        /// R=0, G=0, B=0, ...]".
        /// </summary>
        public override string ToString() => _isDefault ? "Default" :
            string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", (int)(A * 255), (int)(R * 255), (int)(G * 255), (int)(B * 255));
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public bool Equals(Thickness other) => Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;

        public override bool Equals(object obj) => obj is Thickness other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; set; }

        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    /// <summary>An image by its name: the console platform shows the name, it draws no pictures.</summary>
    public abstract class ImageSource : Element
    {
        /// <summary>
        /// This stub keeps only the resource name. It never opens a resource stream and ignores
        /// sourceAssembly. Xamarin.Forms returns a source that loads the embedded resource.
        /// </summary>
        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null) => new StreamImageSource { Name = resource };

        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        /// <summary>
        /// The stream delegate is ignored and never called, and every such source is named "image".
        /// Xamarin.Forms keeps the delegate so it can read the picture.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Name = "image" };

        /// <summary>
        /// In this stub every string becomes a FileImageSource. Xamarin.Forms turns an absolute URI
        /// with a scheme other than file, such as an https address, into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source) => FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public override string ToString() => File;

        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
    }

    public sealed class StreamImageSource : ImageSource
    {
        public string Name { get; set; }

        public override string ToString() => Name;
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }

        public object Value { get; set; }

        public string TargetName { get; set; }
    }

    public abstract class TriggerBase : BindableObject
    {
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal abstract void Attach(BindableObject target);
    }

    [ContentProperty("Setters")]
    public sealed class Trigger : TriggerBase
    {
        public Trigger(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }

        public BindableProperty Property { get; set; }

        public object Value { get; set; }

        internal override void Attach(BindableObject target)
        {
            var saved = new Dictionary<BindableProperty, object>();
            var applied = false;
            void Evaluate()
            {
                var matches = Equals(target.GetValue(Property), XamlConvert.ConvertTo(Value, Property.ReturnType));
                if (matches && !applied)
                {
                    applied = true;
                    foreach (var setter in Setters)
                    {
                        saved[setter.Property] = target.GetValue(setter.Property);
                        target.SetValueFromBinding(setter.Property, setter.Value);
                    }
                }
                else if (!matches && applied)
                {
                    applied = false;
                    foreach (var pair in saved)
                    {
                        target.SetValueFromBinding(pair.Key, pair.Value);
                    }
                }
            }
            target.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == Property.PropertyName)
                {
                    Evaluate();
                }
            };
            Evaluate();
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        private readonly HashSet<BindableObject> _appliedTo = new HashSet<BindableObject>();

        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }

        public IList<Setter> Setters { get; } = new List<Setter>();

        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

        public string Class { get; set; }

        internal static string ClassKey(string name) => "StyleClass:" + name;

        /// <summary>Sets the style's values that the element does not set itself, and attaches its triggers.</summary>
        internal void ApplyTo(BindableObject target)
        {
            if (!_appliedTo.Add(target))
            {
                return;
            }
            foreach (var setter in Setters)
            {
                if (!target.IsSet(setter.Property))
                {
                    target.SetValueFromBinding(setter.Property, setter.Value);
                }
            }
            foreach (var trigger in Triggers)
            {
                trigger.Attach(target);
            }
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// The style is stored through the indexer, so a second implicit style for the same target
        /// type replaces the first. Xamarin.Forms' ResourceDictionary throws an ArgumentException
        /// for a repeated key.
        /// </summary>
        public void Add(Style style)
        {
            this[style.Class != null ? Style.ClassKey(style.Class) : style.TargetType.FullName] = style;
        }
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>The app imports this namespace and uses nothing of it; the namespace needs one type.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
