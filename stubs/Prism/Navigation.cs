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
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>Navigation parameters: an ordered list of entries with case-sensitive keys.</summary>
    public class NavigationParameters : INavigationParameters
    {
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

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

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
        Task<INavigationResult> NavigateAsync(Uri uri);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    /// <summary>The navigation service of one page (or of the application, for absolute navigation).</summary>
    public class PageNavigationService : INavigationService
    {
        private static bool _navigating;
        private readonly IContainerProvider _container;
        private readonly Application _application;
        private readonly Page _page;

        public PageNavigationService(IContainerProvider container, Application application, Page page)
        {
            _container = container;
            _application = application;
            _page = page;
        }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri.OriginalString, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            _navigating = true;
            try
            {
                Navigate(name, parameters);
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
            var parameters = new NavigationParameters();
            Aware<INavigatedAware>(popped, a => a.OnNavigatedFrom(parameters));
            Aware<INavigatedAware>(current, a => a.OnNavigatedTo(parameters));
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

        private static INavigationParameters Copy(INavigationParameters parameters)
        {
            var result = new NavigationParameters();
            foreach (var entry in parameters ?? new NavigationParameters())
            {
                result.Add(entry.Key, entry.Value);
            }
            return result;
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
                var segmentParameters = Copy(parameters);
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
                var host = (_page ?? throw new InvalidOperationException("This navigation service has no page")).Parent as NavigationPage;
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
            Aware<INavigatedAware>(previous, a => a.OnNavigatedFrom(Copy(parameters)));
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
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }
            return page;
        }
    }

    /// <summary>The names pages are navigated by.</summary>
    public static class PageNavigationRegistry
    {
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        public static void Register(string name, Type pageType) => Pages[name] = pageType;
    }
}
