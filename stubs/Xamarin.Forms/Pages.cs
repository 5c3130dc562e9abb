// Stand-in for Xamarin.Forms: pages, the navigation page's stack, the master-detail and the tabbed page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>A page's own navigation; the app only declares a property of this type.</summary>
    public interface INavigation
    {
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page)
        {
            Page = page;
        }

        public Page Page { get; }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        public Page()
        {
            ToolbarItems = new ElementCollection<ToolbarItem>(this);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public FileImageSource Icon { get; set; }

        public IList<ToolbarItem> ToolbarItems { get; }

        /// <summary>The page shown inside this one: a navigation page's current page, a master-detail page's detail.</summary>
        internal Page Leaf => (this as NavigationPage)?.CurrentPage?.Leaf ?? (this as MasterDetailPage)?.Detail?.Leaf ?? this;

        /// <summary>A page shown on top of the page under it (a popup), not instead of it.</summary>
        internal bool IsPopup { get; set; }

        internal override IEnumerable<BindableObject> ContextChildren => base.ContextChildren.Concat(ToolbarItems);

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        /// <summary>The platform tells the page it is now shown / no longer shown.</summary>
        internal void SendAppearing() => OnAppearing();

        internal void SendDisappearing() => OnDisappearing();

        /// <summary>The hardware back button: true when the page handled it.</summary>
        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public class NavigationPage : Page
    {
        private readonly List<Page> _stack = new List<Page>();

        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            PushAsync(root);
        }

        public Color BarBackgroundColor
        {
            get => (Color)GetValue(BarBackgroundColorProperty);
            set => SetValue(BarBackgroundColorProperty, value);
        }

        public event EventHandler<NavigationEventArgs> Popped;

        internal IReadOnlyList<Page> Stack => _stack;

        public Page CurrentPage => _stack.LastOrDefault();

        internal override IEnumerable<Element> LogicalChildren => _stack;

        public Task PushAsync(Page page)
        {
            // Adds the page with no checks and no animation, and raises no Pushed event;
            // Xamarin.Forms throws when the page already has a parent.
            _stack.Add(page);
            Adopt(page);
            OnPropertyChanged(nameof(CurrentPage));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The task completes at once with no animation, where Xamarin.Forms completes it after the
        /// page transition.
        /// </summary>
        public Task<Page> PopAsync()
        {
            if (_stack.Count <= 1)
            {
                return Task.FromResult<Page>(null);
            }
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        /// <summary>Pops every page above the root; returns the popped pages.</summary>
        internal List<Page> PopToRoot()
        {
            var popped = _stack.Skip(1).ToList();
            _stack.RemoveRange(1, popped.Count);
            OnPropertyChanged(nameof(CurrentPage));
            return popped;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (_stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return false;
        }
    }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage), false, BindingMode.TwoWay);
        private Page _master;
        private Page _detail;

        /// <summary>The menu.</summary>
        public Page Master
        {
            get => _master;
            set
            {
                // Any page is accepted here; Xamarin.Forms throws InvalidOperationException when
                // the master page's Title is not set.
                _master = value;
                Adopt(value);
                OnPropertyChanged();
            }
        }

        /// <summary>The page beside the menu; a new one closes the menu.</summary>
        public Page Detail
        {
            get => _detail;
            set
            {
                _detail = value;
                Adopt(value);
                // Closing the menu on a new detail page happens only in this stub; the
                // Xamarin.Forms setter leaves IsPresented as it is.
                IsPresented = false;
                OnPropertyChanged();
            }
        }

        public bool IsPresented
        {
            get => (bool)GetValue(IsPresentedProperty);
            set => SetValue(IsPresentedProperty, value);
        }

        internal override IEnumerable<Element> LogicalChildren => new[] { _master, _detail }.Where(p => p != null);

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                IsPresented = false;
                return true;
            }
            return Detail?.SendBackButtonPressed() ?? false;
        }
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        private readonly ElementCollection<T> _children;
        private T _currentPage;

        protected MultiPage()
        {
            _children = new ElementCollection<T>(this);
            _children.CollectionChanged += (s, e) =>
            {
                if (!_children.Contains(_currentPage))
                {
                    CurrentPage = _children.FirstOrDefault();
                }
            };
        }

        public IList<T> Children => _children;

        public event EventHandler CurrentPageChanged;

        public T CurrentPage
        {
            get => _currentPage;
            set
            {
                if (ReferenceEquals(_currentPage, value))
                {
                    return;
                }
                _currentPage = value;
                OnPropertyChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override IEnumerable<Element> LogicalChildren => _children;
    }

    public class TabbedPage : MultiPage<Page>
    {
    }
}
