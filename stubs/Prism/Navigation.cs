// Stand-in for Prism.Forms navigation: parameters, the aware interfaces and the page navigation service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        int Count { get; }

        IEnumerable<string> Keys { get; }

        T GetValue<T>(string key);

        IEnumerable<T> GetValues<T>(string key);

        bool TryGetValue<T>(string key, out T value);

        object this[string key] { get; }
    }

    /// <summary>Navigation parameters: an ordered list of entries with case-sensitive keys.</summary>
    public class NavigationParameters : INavigationParameters
    {
        internal const string NavigationModeKey = "__NavigationMode";
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
                Add(key, equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1)));
            }
        }

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default(T);

        public IEnumerable<T> GetValues<T>(string key) => _entries.Where(e => e.Key == key).Select(e => (T)XamlConvert.ConvertTo(e.Value, typeof(T)));

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries.Where(e => e.Key == key))
            {
                value = (T)XamlConvert.ConvertTo(entry.Value, typeof(T));
                return true;
            }
            value = default(T);
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal NavigationParameters With(NavigationMode mode)
        {
            var copy = new NavigationParameters();
            foreach (var entry in _entries.Where(e => e.Key != NavigationModeKey))
            {
                copy.Add(entry.Key, entry.Value);
            }
            copy.Add(NavigationModeKey, mode);
            return copy;
        }
    }

    public static class INavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            parameters.TryGetValue<NavigationMode>(NavigationParameters.NavigationModeKey, out var mode) ? mode : NavigationMode.New;
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigatingAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware, INavigatingAware
    {
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    internal class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);

        Task<INavigationResult> NavigateAsync(Uri uri);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    public static class INavigationServiceExtensions
    {
        public static string GetNavigationUriPath(this INavigationService navigationService) =>
            (navigationService as PageNavigationService)?.UriPath() ?? "";
    }

    /// <summary>The navigation service of one page (or of the application, for absolute navigation).</summary>
    public class PageNavigationService : INavigationService
    {
        private static bool _navigating;
        private readonly IContainerProvider _container;
        private readonly Application _application;

        public PageNavigationService(IContainerProvider container, Application application, Page page)
        {
            _container = container;
            _application = application;
            Page = page;
        }

        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) =>
            NavigateAsync(new Uri(name, name.StartsWith("/") ? UriKind.Absolute : UriKind.Relative), parameters);

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri, null);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) =>
            Run(() => Navigate(uri.OriginalString, parameters));

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => Run(() =>
        {
            var page = Current();
            var navigationPage = page.Parent as NavigationPage;
            if (navigationPage != null && navigationPage.Stack.Count > 1)
            {
                navigationPage.PopAsync();
            }
            else if (_application.ModalPages.Contains(TopOf(page)))
            {
                _application.PopModal();
            }
            else
            {
                throw new InvalidOperationException("There is no page to go back to");
            }
            Arrived(page, parameters);
        });

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null) => Run(() =>
        {
            var page = Current();
            var navigationPage = page.Parent as NavigationPage ?? throw new InvalidOperationException("The page is not in a NavigationPage");
            var popped = navigationPage.Stack.Skip(1).Reverse().ToList();
            navigationPage.PopToRootAsync();
            foreach (var gone in popped)
            {
                Aware<INavigatedAware>(gone, a => a.OnNavigatedFrom(Parameters(parameters, NavigationMode.Back)));
            }
            Aware<INavigatedAware>(navigationPage.RootPage, a => a.OnNavigatedTo(Parameters(parameters, NavigationMode.Back)));
        });

        private static Page TopOf(Page page)
        {
            while (page.Parent is Page parent)
            {
                page = parent;
            }
            return page;
        }

        private Page Current() => Page ?? throw new InvalidOperationException("This navigation service has no page");

        private async Task<INavigationResult> Run(Action navigation)
        {
            _navigating = true;
            try
            {
                navigation();
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                ConsolePlatform.Current?.Report("navigation: " + ex.GetBaseException().Message);
                return new NavigationResult { Exception = ex };
            }
            finally
            {
                _navigating = false;
                await Task.CompletedTask;
            }
        }

        /// <summary>The system back button popped a page: the pages hear it as a navigation back.</summary>
        internal static void OnSystemBack(Page popped, Page current)
        {
            if (_navigating)
            {
                return;
            }
            var parameters = new NavigationParameters().With(NavigationMode.Back);
            Aware<INavigatedAware>(popped, a => a.OnNavigatedFrom(parameters));
            Aware<INavigatedAware>(current, a => a.OnNavigatedTo(parameters));
        }

        private void Arrived(Page from, INavigationParameters parameters)
        {
            var parametersBack = Parameters(parameters, NavigationMode.Back);
            Aware<INavigatedAware>(from, a => a.OnNavigatedFrom(parametersBack));
            Aware<INavigatedAware>(Shown(), a => a.OnNavigatedTo(parametersBack));
        }

        /// <summary>The page the user sees now.</summary>
        private Page Shown()
        {
            Page page = _application.ModalPages.LastOrDefault() ?? _application.MainPage;
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                page = navigationPage.CurrentPage;
            }
            return page;
        }

        private static INavigationParameters Parameters(INavigationParameters parameters, NavigationMode mode)
        {
            var result = new NavigationParameters();
            foreach (var entry in parameters ?? new NavigationParameters())
            {
                result.Add(entry.Key, entry.Value);
            }
            return result.With(mode);
        }

        internal static void Aware<T>(Page page, Action<T> action) where T : class
        {
            if (page == null)
            {
                return;
            }
            if (page is T pageAware)
            {
                action(pageAware);
            }
            if (page.BindingContext is T viewModelAware)
            {
                action(viewModelAware);
            }
        }

        private void Navigate(string uri, INavigationParameters parameters)
        {
            var absolute = uri.StartsWith("/");
            var segments = uri.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(s =>
            {
                var query = s.IndexOf('?');
                return (Name: query < 0 ? s : s.Substring(0, query), Query: new NavigationParameters(query < 0 ? "" : s.Substring(query)));
            }).ToList();
            var previous = Shown();
            var created = new List<(Page Page, INavigationParameters Parameters)>();
            foreach (var segment in segments)
            {
                var segmentParameters = Parameters(parameters, NavigationMode.New);
                foreach (var entry in segment.Query)
                {
                    segmentParameters.Add(entry.Key, entry.Value);
                }
                var page = CreatePage(segment.Name);
                Aware<INavigatingAware>(page, a => a.OnNavigatingTo(segmentParameters));
                created.Add((page, segmentParameters));
            }
            if (absolute)
            {
                _application.MainPage = Chain(created.Select(c => c.Page).ToList());
            }
            else
            {
                var useModal = created.Count > 0 && created[0].Parameters.TryGetValue<bool>("useModalNavigation", out var modal) && modal;
                var host = Current().Parent as NavigationPage;
                var chained = Chain(created.Select(c => c.Page).ToList());
                if (host != null && !useModal && !(chained is NavigationPage))
                {
                    foreach (var (page, _) in created)
                    {
                        host.PushAsync(page);
                    }
                }
                else
                {
                    _application.PushModal(chained);
                }
            }
            Aware<INavigatedAware>(previous, a => a.OnNavigatedFrom(Parameters(parameters, NavigationMode.New)));
            foreach (var (page, pageParameters) in created)
            {
                Aware<INavigatedAware>(page, a => a.OnNavigatedTo(pageParameters));
            }
        }

        /// <summary>Puts the created pages into each other: a NavigationPage holds the pages after it.</summary>
        private static Page Chain(List<Page> pages)
        {
            for (var i = pages.Count - 1; i > 0; i--)
            {
                if (pages[i - 1] is NavigationPage navigationPage)
                {
                    foreach (var page in pages.Skip(i))
                    {
                        navigationPage.PushAsync(page);
                    }
                    pages.RemoveRange(i, pages.Count - i);
                }
            }
            return pages.FirstOrDefault();
        }

        private Page CreatePage(string name)
        {
            if (!PageNavigationRegistry.Pages.TryGetValue(name, out var type))
            {
                throw new InvalidOperationException($"The page {name} is not registered for navigation");
            }
            var page = (Page)_container.Resolve(type);
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped += (s, e) => OnSystemBack(e.Page, navigationPage.CurrentPage);
            }
            PageNavigationRegistry.Names.AddOrUpdate(page, name);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }
            return page;
        }

        internal string UriPath()
        {
            var names = new List<string>();
            for (Element element = Page; element is Page page; element = element.Parent)
            {
                var name = PageNavigationRegistry.Names.TryGetValue(page, out var registered) ? registered : page.GetType().Name;
                names.Insert(0, _application.ModalPages.Contains(page) ? name + "?useModalNavigation=true" : name);
            }
            return "/" + string.Join("/", names);
        }
    }

    /// <summary>The names pages are navigated by.</summary>
    public static class PageNavigationRegistry
    {
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Page, string> Names =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Page, string>();

        public static void Register(string name, Type pageType) => Pages[name] = pageType;
    }
}
