// Stand-in for Prism.Forms navigation: parameters, the aware interfaces and the page navigation service (with the
// popup pages of Prism.Plugin.Popups and the tab pages' active-aware behaviour).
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
        int Count { get; }

        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        bool TryGetValue<T>(string key, out T value);

        T GetValue<T>(string key);
    }

    public enum NavigationMode
    {
        Back,
        New
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            (parameters as NavigationParameters)?.Mode ?? NavigationMode.New;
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
                if (equals > 0)
                {
                    Add(Uri.UnescapeDataString(pair.Substring(0, equals)), Uri.UnescapeDataString(pair.Substring(equals + 1)));
                }
            }
        }

        /// <summary>Whether the navigation goes to a new page or back to one (Prism keeps it apart from the entries).</summary>
        internal NavigationMode Mode { get; set; } = NavigationMode.New;

        public int Count => _entries.Count;

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default(T);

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

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);
    }

    public static class INavigationServiceExtensions
    {
        /// <summary>Pops every page above the first page of this page's navigation page.</summary>
        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService, INavigationParameters parameters = null) =>
            ((PageNavigationService)navigationService).GoBackAsync(parameters, true);

        /// <summary>The path of page names from the application to this page, modal pages marked with useModalNavigation.</summary>
        public static string GetNavigationUriPath(this INavigationService navigationService) => ((PageNavigationService)navigationService).UriPath();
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

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => Run(() => Navigate(name, parameters));

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null) => GoBackAsync(parameters, false);

        internal Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool toRoot) => Run(() => GoBack(parameters ?? new NavigationParameters(), toRoot));

        /// <summary>
        /// Navigation here runs synchronously and hands back an already completed task. Prism
        /// awaits the page pushes and pops instead. A failure also writes a "navigation:" line to
        /// the console before its result is returned with Success false.
        /// </summary>
        private static Task<INavigationResult> Run(Action navigate)
        {
            _navigating = true;
            try
            {
                navigate();
                return Task.FromResult<INavigationResult>(new NavigationResult { Success = true });
            }
            catch (Exception ex)
            {
                ConsolePlatform.Current?.Report("navigation: " + ex.GetBaseException().Message);
                return Task.FromResult<INavigationResult>(new NavigationResult { Exception = ex });
            }
            finally
            {
                _navigating = false;
            }
        }

        /// <summary>The system back button popped a page: the pages hear it as a navigation back.</summary>
        internal static void OnSystemBack(Page popped, Page current)
        {
            if (_navigating)
            {
                return;
            }
            var parameters = new NavigationParameters { Mode = NavigationMode.Back };
            Aware<INavigatedAware>(Leaf(popped), a => a.OnNavigatedFrom(parameters));
            Aware<INavigatedAware>(Leaf(current), a => a.OnNavigatedTo(parameters));
        }

        /// <summary>The page the user sees now.</summary>
        private Page Shown() => Leaf(_application.ModalPages.LastOrDefault() ?? _application.MainPage);

        private static Page Leaf(Page page) => page?.Leaf;

        private static INavigationParameters Copy(INavigationParameters parameters)
        {
            var result = new NavigationParameters();
            foreach (var entry in parameters ?? new NavigationParameters())
            {
                result.Add(entry.Key, entry.Value);
            }
            return result;
        }

        internal static void Aware<T>(Page page, Action<T> action, bool allTabs = true) where T : class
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
            foreach (var tab in (page as TabbedPage)?.Children.Where(t => allTabs || t == ((TabbedPage)page).CurrentPage) ?? Enumerable.Empty<Page>())
            {
                Aware(tab, action, allTabs);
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
                var host = Ancestors(_page ?? throw new InvalidOperationException("This navigation service has no page")).OfType<NavigationPage>().FirstOrDefault();
                var chained = Chain(created.Select(c => c.Page).ToList());
                if (host != null && !useModal && !(chained is NavigationPage) && !chained.IsPopup)
                {
                    foreach (var (page, _) in created)
                    {
                        host.PushAsync(page);
                    }
                }
                else
                {
                    // A popup page goes onto the application's modal stack here.
                    // Prism.Plugin.Popups instead pushes it on the separate popup stack of
                    // Rg.Plugins.Popup.
                    _application.PushModal(chained);
                }
            }
            Aware<INavigatedAware>(previous, a => a.OnNavigatedFrom(Copy(parameters)));
            foreach (var (page, pageParameters) in created)
            {
                Aware<INavigatedAware>(page, a => a.OnNavigatedTo(pageParameters));
            }
            foreach (var tabbed in created.Select(c => c.Page).OfType<TabbedPage>())
            {
                Aware<IActiveAware>(tabbed.CurrentPage, a => a.IsActive = true);
            }
        }

        private static IEnumerable<Element> Ancestors(Element element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                yield return parent;
            }
        }

        /// <summary>
        /// Pops this page (or all pages above the root) off its navigation page, or closes it when it is a modal page or
        /// popup; the pages left and the page shown again hear it with the same parameters.
        /// </summary>
        private void GoBack(INavigationParameters parameters, bool toRoot)
        {
            var page = _page ?? throw new InvalidOperationException("This navigation service has no page");
            while (page.Parent is Page parent && !(parent is NavigationPage))
            {
                page = parent;
            }
            List<Page> left;
            if (page.Parent is NavigationPage navigationPage && navigationPage.Stack.Count > 1)
            {
                left = toRoot ? navigationPage.PopToRoot() : new List<Page> { navigationPage.PopAsync().Result };
            }
            else
            {
                var modal = page.Parent is NavigationPage host ? host : page;
                if (!_application.ModalPages.Contains(modal) || toRoot)
                {
                    throw new InvalidOperationException("There is no page to go back to");
                }
                while (_application.ModalPages.Contains(modal))
                {
                    _application.PopModal();
                }
                left = new List<Page> { modal };
            }
            if (parameters is NavigationParameters navigationParameters)
            {
                navigationParameters.Mode = NavigationMode.Back;
            }
            foreach (var leftPage in left)
            {
                Aware<INavigatedAware>(Leaf(leftPage), a => a.OnNavigatedFrom(parameters));
            }
            // the page shown again hears it as Prism 7.1 tells it (OnNavigatingTo too); of a tabbed page, only the selected tab
            Aware<INavigatingAware>(Shown(), a => a.OnNavigatingTo(parameters), false);
            Aware<INavigatedAware>(Shown(), a => a.OnNavigatedTo(parameters), false);
        }

        internal string UriPath()
        {
            var segments = new List<string>();
            string Name(Page page) => PageNavigationRegistry.Pages.FirstOrDefault(p => p.Value == page.GetType()).Key ?? page.GetType().Name;
            void Visit(Page page)
            {
                var name = Name(page);
                var modalIndex = _application.ModalPages.ToList().IndexOf(page);
                if (page.Parent is NavigationPage navigationPage)
                {
                    Visit(navigationPage);
                    segments.AddRange(navigationPage.Stack.TakeWhile(p => p != page).Select(Name));
                }
                else if (page.Parent is Page container)
                {
                    Visit(container);
                }
                else if (modalIndex >= 0)
                {
                    Visit(Leaf(modalIndex == 0 ? _application.MainPage : _application.ModalPages[modalIndex - 1]));
                    name += "?useModalNavigation=true";
                }
                segments.Add(name);
            }
            if (_page != null)
            {
                Visit(_page);
            }
            return "/" + string.Join("/", segments);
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
                else if (pages[i - 1] is MasterDetailPage masterDetail)
                {
                    masterDetail.Detail = pages[i];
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
            // A page made by its parameterless constructor when it has one (the container would pick NavigationPage(Page root)).
            var page = (Page)(type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : _container.Resolve(type));
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped += (s, e) => OnSystemBack(e.Page, navigationPage.CurrentPage);
            }
            var tabs = (page as TabbedPage)?.Children ?? new List<Page>();
            foreach (var autowired in tabs.Append(page).Where(p => ViewModelLocator.GetAutowireViewModel(p) == null))
            {
                ViewModelLocator.SetAutowireViewModel(autowired, true);
            }
            if (page is TabbedPage tabbedPage)
            {
                var selected = tabbedPage.CurrentPage;
                tabbedPage.CurrentPageChanged += (s, e) =>
                {
                    Aware<IActiveAware>(selected, a => a.IsActive = false);
                    selected = tabbedPage.CurrentPage;
                    Aware<IActiveAware>(selected, a => a.IsActive = true);
                };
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
