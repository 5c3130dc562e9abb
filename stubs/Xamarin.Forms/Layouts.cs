// Stand-in for Xamarin.Forms: the grid, the relative layout, the frame and bindable layouts. The console platform
// draws a grid's children row by row and ignores sizes and positions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }

        public GridUnitType GridUnitType { get; }

        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue, GridUnitType.Absolute);
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), new GridLength(1, GridUnitType.Star));

        public GridLength Height
        {
            get => (GridLength)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        /// <summary>
        /// A plain property here, so it cannot be bound or styled, unlike Xamarin.Forms, where
        /// Width is a bindable property.
        /// </summary>
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class DefinitionCollection<T> : List<T> where T : BindableObject
    {
    }

    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
    }

    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();

        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();

        public double RowSpacing { get; set; } = 6;

        /// <summary>The row definitions take the grid's binding context (their heights may be bound).</summary>
        internal override IEnumerable<BindableObject> ContextChildren => base.ContextChildren.Concat(RowDefinitions);

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);

        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
    }

    public enum ConstraintType
    {
        RelativeToParent
    }

    /// <summary>A position or size the relative layout computes from its parent; the console does not lay out.</summary>
    public sealed class Constraint
    {
    }

    public class ConstraintExpression : IMarkupExtension
    {
        public ConstraintType Type { get; set; }

        public string Property { get; set; }

        public double Factor { get; set; }

        public double Constant { get; set; }

        /// <summary>
        /// Returns an empty constraint and ignores Type, Property, Factor and Constant, which
        /// Xamarin.Forms combines into the parent's property times Factor plus Constant.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) => new Constraint();
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);
    }

    public class Frame : ContentView
    {
        public Color BorderColor { get; set; }

        public Color OutlineColor { get; set; }

        public float CornerRadius { get; set; } = -1;

        public bool HasShadow { get; set; } = true;
    }

    /// <summary>Fills a layout with one child per item of a list, made from a template, and keeps it in step.</summary>
    public static class BindableLayout
    {
        private static readonly ConditionalWeakTable<BindableObject, NotifyCollectionChangedEventHandler> Listeners =
            new ConditionalWeakTable<BindableObject, NotifyCollectionChangedEventHandler>();

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => OnItemsSourceChanged(b, (IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Populate(b));
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Populate(b));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);

        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);

        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);

        private static void OnItemsSourceChanged(BindableObject layout, IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldList && Listeners.TryGetValue(layout, out var listener))
            {
                oldList.CollectionChanged -= listener;
            }
            if (newValue is INotifyCollectionChanged newList)
            {
                NotifyCollectionChangedEventHandler handler = (s, e) => PlatformServices.OnMainThread(() => Populate(layout));
                Listeners.AddOrUpdate(layout, handler);
                newList.CollectionChanged += handler;
            }
            Populate(layout);
        }

        private static void Populate(BindableObject bindable)
        {
            var layout = (Layout<View>)bindable;
            // Clears and rebuilds all children on every change, whereas Xamarin.Forms adds,
            // removes or replaces only the children the change touches.
            layout.Children.Clear();
            var template = (DataTemplate)GetItemTemplateSelector(layout) ?? GetItemTemplate(layout);
            foreach (var item in GetItemsSource(layout)?.Cast<object>().ToList() ?? new List<object>())
            {
                if (DataTemplate.CreateFor(template, item, layout) is View view)
                {
                    view.BindingContext = item;
                    layout.Children.Add(view);
                }
            }
        }
    }
}
