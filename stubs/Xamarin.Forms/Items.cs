// Stand-in for Xamarin.Forms: the list view and its cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        private View _view;

        public View View
        {
            get => _view;
            set
            {
                _view = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<Element> LogicalChildren => _view == null ? Enumerable.Empty<Element>() : new Element[] { _view };
    }

    public enum SeparatorVisibility
    {
        Default,
        None
    }

    public class ItemTappedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only the item, where the Xamarin.Forms arguments also carry the group the item
        /// is in.
        /// </summary>
        public ItemTappedEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    /// <summary>A list of rows, one cell per item, made from the item template when first shown after a change.</summary>
    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView),
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        private DataTemplate _itemTemplate;
        private List<(object Item, Cell Cell)> _rows;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                Invalidate();
            }
        }

        public bool HasUnevenRows { get; set; }

        public int RowHeight { get; set; } = -1;

        public SeparatorVisibility SeparatorVisibility { get; set; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>The rows: each item with its cell.</summary>
        internal IReadOnlyList<(object Item, Cell Cell)> Rows
        {
            get
            {
                // Every row's cell is built at once, and all of them are rebuilt after any change,
                // whereas Xamarin.Forms creates cells as rows come into view and applies changes
                // one by one.
                if (_rows == null)
                {
                    _rows = new List<(object, Cell)>();
                    foreach (var item in ItemsSource?.Cast<object>().ToList() ?? new List<object>())
                    {
                        var content = DataTemplate.CreateFor(_itemTemplate, item, this);
                        var cell = content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
                        cell.BindingContext = item;
                        Adopt(cell);
                        _rows.Add((item, cell));
                    }
                }
                return _rows;
            }
        }

        internal override IEnumerable<Element> LogicalChildren => _rows?.Select(r => (Element)r.Cell) ?? Enumerable.Empty<Element>();

        /// <summary>What a tap on a row does: tells the listeners which item it shows.</summary>
        internal void SendItemTapped(object item) => ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldList)
            {
                oldList.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newList)
            {
                newList.CollectionChanged += OnCollectionChanged;
            }
            Invalidate();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => PlatformServices.OnMainThread(Invalidate);

        private void Invalidate()
        {
            _rows = null;
            OnPropertyChanged(nameof(ItemsSource));
        }
    }
}
