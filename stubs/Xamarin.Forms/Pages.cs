// Stand-in for Xamarin.Forms: pages and page navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }

        IReadOnlyList<Page> ModalStack { get; }

        Task PushAsync(Page page);

        Task PushAsync(Page page, bool animated);

        Task<Page> PopAsync();

        Task<Page> PopAsync(bool animated);

        Task PopToRootAsync();

        Task PopToRootAsync(bool animated);

        Task PushModalAsync(Page page);

        Task PushModalAsync(Page page, bool animated);

        Task<Page> PopModalAsync();

        Task<Page> PopModalAsync(bool animated);

        void RemovePage(Page page);
    }

    /// <summary>The navigation of an element: the stack of its NavigationPage, and the application's modal stack.</summary>
    internal class NavigationProxy : INavigation
    {
        private readonly Element _element;

        public NavigationProxy(Element element)
        {
            _element = element;
        }

        private NavigationPage NavigationPage =>
            _element as NavigationPage ?? _element.Ancestors().OfType<NavigationPage>().FirstOrDefault();

        private static Application App => Application.Current;

        public IReadOnlyList<Page> NavigationStack => NavigationPage?.Stack ?? (IReadOnlyList<Page>)Array.Empty<Page>();

        public IReadOnlyList<Page> ModalStack => App.ModalPages;

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var navigationPage = NavigationPage;
            if (navigationPage == null)
            {
                return PushModalAsync(page, animated);
            }
            return navigationPage.PushAsync(page, animated);
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated) => NavigationPage?.PopAsync(animated) ?? Task.FromResult<Page>(null);

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated) => NavigationPage?.PopToRootAsync(animated) ?? Task.CompletedTask;

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            App.PushModal(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App.PopModal());

        public void RemovePage(Page page) => NavigationPage?.RemovePage(page);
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
        private readonly List<ToolbarItem> _toolbarItems = new List<ToolbarItem>();

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page));

        public event EventHandler Appearing;

        public event EventHandler Disappearing;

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

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public ImageSource BackgroundImageSource
        {
            get => (ImageSource)GetValue(BackgroundImageSourceProperty);
            set => SetValue(BackgroundImageSourceProperty, value);
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public IList<ToolbarItem> ToolbarItems => _toolbarItems;

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        /// <summary>The hardware back button: true when the page handled it.</summary>
        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public void SendAppearing()
        {
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }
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

        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            Push(root);
        }

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public static bool GetHasBackButton(BindableObject page) => (bool)page.GetValue(HasBackButtonProperty);

        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);

        public Color BarBackgroundColor
        {
            get => (Color)GetValue(BarBackgroundColorProperty);
            set => SetValue(BarBackgroundColorProperty, value);
        }

        public Color BarTextColor
        {
            get => (Color)GetValue(BarTextColorProperty);
            set => SetValue(BarTextColorProperty, value);
        }

        public event EventHandler<NavigationEventArgs> Popped;

        internal IReadOnlyList<Page> Stack => _stack;

        public Page CurrentPage => _stack.LastOrDefault();

        public Page RootPage => _stack.FirstOrDefault();

        internal override IEnumerable<Element> LogicalChildren => _stack;

        private void Push(Page page)
        {
            _stack.Add(page);
            Adopt(page);
            OnPropertyChanged(nameof(CurrentPage));
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            CurrentPage?.SendDisappearing();
            Push(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1)
            {
                return Task.FromResult<Page>(null);
            }
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            page.SendDisappearing();
            OnPropertyChanged(nameof(CurrentPage));
            CurrentPage?.SendAppearing();
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count > 1)
            {
                CurrentPage.SendDisappearing();
                _stack.RemoveRange(1, _stack.Count - 1);
                OnPropertyChanged(nameof(CurrentPage));
                CurrentPage.SendAppearing();
            }
            return Task.CompletedTask;
        }

        internal void RemovePage(Page page)
        {
            _stack.Remove(page);
            OnPropertyChanged(nameof(CurrentPage));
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
}
