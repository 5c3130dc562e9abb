// Stand-in for Xamarin.Forms: pages and the navigation page's stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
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

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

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

        public event EventHandler<NavigationEventArgs> Popped;

        internal IReadOnlyList<Page> Stack => _stack;

        public Page CurrentPage => _stack.LastOrDefault();

        internal override IEnumerable<Element> LogicalChildren => _stack;

        public Task PushAsync(Page page)
        {
            _stack.Add(page);
            Adopt(page);
            OnPropertyChanged(nameof(CurrentPage));
            return Task.CompletedTask;
        }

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
