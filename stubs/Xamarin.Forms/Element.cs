// Stand-in for Xamarin.Forms: the element tree (elements, visual elements, views, layouts) and its styles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        private Element _parent;
        internal Dictionary<string, object> NameScope;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (ReferenceEquals(_parent, value))
                {
                    return;
                }
                _parent = value;
                // Setting a null parent keeps the inherited binding context here, unlike
                // Xamarin.Forms, which clears it.
                if (value != null)
                {
                    SetInheritedBindingContext(value.BindingContext);
                }
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        protected virtual void OnParentSet()
        {
        }

        /// <summary>The children in drawing order.</summary>
        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        /// <summary>What inherits this element's binding context: the children and e.g. gesture recognizers.</summary>
        internal virtual IEnumerable<BindableObject> ContextChildren => LogicalChildren;

        protected override void OnBindingContextChanged()
        {
            foreach (var child in ContextChildren.ToList())
            {
                child.SetInheritedBindingContext(BindingContext);
            }
            base.OnBindingContextChanged();
        }

        internal void Adopt(Element child)
        {
            if (child != null)
            {
                child.Parent = this;
            }
        }
    }

    public class NavigableElement : Element
    {
        private IList<string> _styleClass;

        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement),
            propertyChanged: (b, o, n) => ((NavigableElement)b).ApplyStyles());

        public Style Style
        {
            get => (Style)GetValue(StyleProperty);
            set => SetValue(StyleProperty, value);
        }

        public IList<string> StyleClass
        {
            get => _styleClass;
            set
            {
                _styleClass = value;
                ApplyStyles();
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            ApplyStyles();
        }

        internal void ApplyStyles()
        {
            var styles = new List<Style>();
            // Only a style keyed by the element's exact type name applies implicitly here, unlike
            // Xamarin.Forms, where an implicit style can also reach derived types.
            var implicitStyle = FindResource(GetType().FullName) as Style;
            if (implicitStyle != null)
            {
                styles.Add(implicitStyle);
            }
            foreach (var name in _styleClass ?? Array.Empty<string>())
            {
                if (FindResource(Style.ClassKey(name)) is Style classStyle && classStyle.TargetType.IsInstanceOfType(this))
                {
                    styles.Add(classStyle);
                }
            }
            if (Style != null)
            {
                styles.Add(Style);
            }
            foreach (var style in styles)
            {
                style.ApplyTo(this);
            }
        }

        internal object FindResource(string key)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                var resources = (element as VisualElement)?.ResourcesOrNull ?? (element as Application)?.ResourcesOrNull;
                if (resources != null && resources.TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            object found = null;
            Application.Current?.ResourcesOrNull?.TryGetValue(key, out found);
            return found;
        }
    }

    public class VisualElement : NavigableElement
    {
        private ResourceDictionary _resources;

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        private IList<Behavior> _behaviors;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set => _resources = value;
        }

        internal ResourceDictionary ResourcesOrNull => _resources;

        public double Opacity
        {
            get => (double)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        public double TranslationX { get; set; }

        public double TranslationY { get; set; }

        public double WidthRequest { get; set; } = -1;

        public double HeightRequest { get; set; } = -1;

        public double MinimumWidthRequest { get; set; } = -1;

        public double MinimumHeightRequest { get; set; } = -1;

        public IList<Behavior> Behaviors => _behaviors ?? (_behaviors = new BehaviorCollection(this));

        /// <summary>Attaches each behavior added to the element.</summary>
        private sealed class BehaviorCollection : Collection<Behavior>
        {
            private readonly VisualElement _owner;

            public BehaviorCollection(VisualElement owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Removing a behavior does not detach it in this stub, unlike Xamarin.Forms, which
            /// detaches it.
            /// </summary>
            protected override void InsertItem(int index, Behavior item)
            {
                base.InsertItem(index, item);
                item.Attach(_owner);
            }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        private IList<IGestureRecognizer> _gestureRecognizers;

        public Thickness Margin
        {
            get => (Thickness)GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        public LayoutOptions VerticalOptions
        {
            get => (LayoutOptions)GetValue(VerticalOptionsProperty);
            set => SetValue(VerticalOptionsProperty, value);
        }

        public LayoutOptions HorizontalOptions
        {
            get => (LayoutOptions)GetValue(HorizontalOptionsProperty);
            set => SetValue(HorizontalOptionsProperty, value);
        }

        public IList<IGestureRecognizer> GestureRecognizers => _gestureRecognizers ?? (_gestureRecognizers = new ElementCollection<IGestureRecognizer>(this));

        internal bool IsTappable => _gestureRecognizers?.OfType<TapGestureRecognizer>().Any() == true;

        internal override IEnumerable<BindableObject> ContextChildren =>
            base.ContextChildren.Concat(_gestureRecognizers?.OfType<BindableObject>() ?? Enumerable.Empty<BindableObject>());
    }

    /// <summary>A list of child elements that keeps the children's parent.</summary>
    internal class ElementCollection<T> : ObservableCollection<T> where T : class
    {
        private readonly Element _owner;

        public ElementCollection(Element owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Removing a child leaves its Parent set in this stub, unlike Xamarin.Forms, which clears
        /// it.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.Adopt(item as Element);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            _owner.Adopt(item as Element);
        }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        private readonly ElementCollection<T> _children;

        protected Layout()
        {
            _children = new ElementCollection<T>(this);
        }

        public IList<T> Children => _children;

        internal override IEnumerable<Element> LogicalChildren => _children;
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }

        public double Spacing { get; set; } = 6;
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        /// <summary>
        /// Replacing the content leaves the old view's Parent set in this stub, unlike
        /// Xamarin.Forms, which clears it.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView),
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };

        public ScrollOrientation Orientation { get; set; }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        /// <summary>The console shows the whole page: there is nothing to scroll.</summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => Task.CompletedTask;
    }

    public enum ScrollOrientation
    {
        Vertical,
        Horizontal
    }

    public enum ScrollBarVisibility
    {
        Default,
        Never
    }

    public enum ScrollToPosition
    {
        End
    }
}
