// Stand-in for Prism for .NET MAUI: navigation by registered page name.
using System.Collections;
using System.Runtime.CompilerServices;
using Prism.Ioc;
using Prism.Mvvm;
using RGPopup.Maui.Pages;
using RGPopup.Maui.Services;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> entries = new();

        public object this[string key] => entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value) => entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => entries.Any(e => e.Key == key);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    class NavigationResult : INavigationResult
    {
        public bool Success => Exception == null;
        public Exception Exception { get; init; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> GoBackToRootAsync();
    }

    /// <summary>
    /// The navigation service of one page (or of the window, before it has a page). A name
    /// starting with '/' replaces the window's page; any other name is shown from this page:
    /// pushed on its NavigationPage, shown modally where there is none, or, for a popup page,
    /// pushed on the popup stack.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        readonly IServiceProvider services;
        readonly Window window;

        internal PageNavigationService(IServiceProvider services, Window window)
        {
            this.services = services;
            this.window = window;
            latest = this;
        }

        // The latest made: a page made outside navigation navigates in its app and window.
        static PageNavigationService latest;

        internal static INavigationService ForNew(Page page) => new PageNavigationService(latest.services, latest.window) { Page = page };

        static readonly ConditionalWeakTable<Page, PageNavigationService> pageServices = new();

        Page page;
        internal Page Page
        {
            get => page;
            set
            {
                page = value;
                pageServices.AddOrUpdate(value, this);
            }
        }

        /// <summary>The navigation service of a page that navigation made, as the host's back button uses it.</summary>
        public static INavigationService For(Page page) => page != null && pageServices.TryGetValue(page, out var s) ? s : null;

        /// <summary>Set by the host: told of every navigation that fails.</summary>
        public static Action<Exception> Failed { get; set; } = e => Console.Error.WriteLine("Navigation failed: " + e.Message);

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        /// <summary>
        /// An absolute Uri is used as its literal text, so its scheme becomes the first segment and
        /// no page is found under that name; Prism treats an absolute Uri as navigation that
        /// replaces the window's page.
        /// </summary>
        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateAsync(uri.OriginalString, parameters);

        /// <summary>
        /// Prism adds an internal navigation-mode entry to the parameters it hands to pages and
        /// view models; this stub passes them on as given, or empty, so a receiver cannot tell a
        /// forward navigation from a back one by them.
        /// </summary>
        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
            => Run(() => Navigate(name, parameters ?? new NavigationParameters()));

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
            => Run(() => GoBack(parameters ?? new NavigationParameters()));

        public Task<INavigationResult> GoBackToRootAsync()
            => Run(async () =>
            {
                var navigationPage = Page?.Parent as NavigationPage ?? throw new InvalidOperationException("The page is not in a navigation page");
                var removed = navigationPage.Navigation.NavigationStack.Skip(1).ToList();
                var parameters = new NavigationParameters();
                Notify(navigationPage.CurrentPage, p => p.OnNavigatedFrom(parameters));
                await navigationPage.PopToRootAsync(false);
                removed.ForEach(Destroy);
                Notify(navigationPage.RootPage, p => p.OnNavigatedTo(parameters));
            });

        static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
                return new NavigationResult();
            }
            catch (Exception e)
            {
                Failed?.Invoke(e);
                return new NavigationResult { Exception = e };
            }
        }

        async Task Navigate(string name, INavigationParameters parameters)
        {
            var absolute = name.StartsWith("/") || Page == null;
            var oldPopups = PopupNavigation.Instance.PopupStack;
            // Segments are looked up as they stand: a query such as A?id=1 is not split off into
            // parameters as Prism does, so that segment finds no registration and navigation
            // fails.
            var segments = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0) throw new ArgumentException("No page named", nameof(name));
            var first = CreatePage(segments[0]);
            var shown = new List<Page> { first };
            if (first is NavigationPage navigationPage)
            {
                foreach (var segment in segments.Skip(1))
                {
                    var page = CreatePage(segment);
                    // Every push and pop in this stub passes animated false; Prism animates by
                    // default.
                    await navigationPage.PushAsync(page, false);
                    shown.Add(page);
                }
            }
            else if (segments.Length > 1)
            {
                // Prism shows each later segment modally over the one before; this stub refuses
                // any path of more than one segment unless the first is a NavigationPage.
                throw new NotSupportedException("Only a NavigationPage can hold other pages: " + name);
            }

            var from = TopPage(window);
            if (from != null) Notify(from, p => p.OnNavigatedFrom(parameters));
            if (first is PopupPage popup)
            {
                await PopupNavigation.Instance.PushAsync(popup);
            }
            else if (absolute)
            {
                var old = window.Page;
                foreach (var popupPage in oldPopups)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popupPage, false);
                    Destroy(popupPage);
                }
                window.Page = first;
                if (old != null) DestroyAll(old);
            }
            else if (HostPage().Parent is NavigationPage host && first is not NavigationPage)
            {
                await host.PushAsync(first, false);
            }
            else
            {
                await HostPage().Navigation.PushModalAsync(first, false);
            }
            foreach (var page in shown) Notify(page, p => p.OnNavigatedTo(parameters));
        }

        // The page from which a popup's relative navigation goes on: the one under the popups.
        Page HostPage()
        {
            if (Page is not PopupPage) return Page;
            var page = window.Page.Navigation.ModalStack.LastOrDefault() ?? window.Page;
            while (page is NavigationPage navigationPage) page = navigationPage.CurrentPage;
            return page;
        }

        async Task GoBack(INavigationParameters parameters)
        {
            Page left;
            if (Page is PopupPage popup)
            {
                left = popup;
                await PopupNavigation.Instance.RemovePageAsync(popup);
            }
            else if (Page.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1
                && navigationPage.CurrentPage == Page)
            {
                left = await navigationPage.PopAsync(false);
            }
            else if (window.Page.Navigation.ModalStack.Count > 0)
            {
                left = await window.Page.Navigation.PopModalAsync(false);
            }
            else
            {
                throw new InvalidOperationException("There is no page to go back to");
            }
            Notify(left, p => p.OnNavigatedFrom(parameters));
            Destroy(left);
            var shown = TopPage(window);
            if (shown != null) Notify(shown, p => p.OnNavigatedTo(parameters));
        }

        /// <summary>The page the user sees: the top popup, modal page or navigation page's page.</summary>
        public static Page TopPage(Window window)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) return PopupNavigation.Instance.PopupStack[^1];
            var page = window.Page?.Navigation.ModalStack.LastOrDefault() ?? window.Page;
            while (page is NavigationPage navigationPage) page = navigationPage.CurrentPage;
            return page;
        }

        Page CreatePage(string name)
        {
            var registration = NavigationRegistry.Find(name) ?? throw new KeyNotFoundException($"No page is registered as {name}");
            var scope = services.CreateScope();
            var navigationService = new PageNavigationService(services, window);
            scope.ServiceProvider.GetRequiredService<NavigationServiceHolder>().Service = navigationService;
            var page = (Page)ActivatorUtilities.CreateInstance(scope.ServiceProvider, registration.View);
            navigationService.Page = page;
            // Forced acts as Automatic here: a page whose constructor already set a BindingContext
            // keeps it, while Prism's Forced sets the view model regardless.
            if (registration.ViewModel != null && page.BindingContext == null
                && ViewModelLocator.GetAutowireViewModel(page) != ViewModelLocatorBehavior.Disabled)
            {
                page.BindingContext = ActivatorUtilities.CreateInstance(scope.ServiceProvider, registration.ViewModel);
            }
            return page;
        }

        static void Notify(Page page, Action<INavigationAware> action)
        {
            if (page is INavigationAware pageAware) action(pageAware);
            if (page.BindingContext is INavigationAware viewModelAware) action(viewModelAware);
        }

        static void Destroy(Page page)
        {
            if (page is IDestructible pageDestructible) pageDestructible.Destroy();
            if (page.BindingContext is IDestructible viewModelDestructible) viewModelDestructible.Destroy();
        }

        static void DestroyAll(Page root)
        {
            foreach (var modal in root.Navigation.ModalStack) DestroyAll(modal);
            if (root is NavigationPage navigationPage)
                foreach (var page in navigationPage.Navigation.NavigationStack) Destroy(page);
            Destroy(root);
        }
    }

    class NavigationServiceHolder
    {
        public INavigationService Service { get; set; }
    }
}

namespace Prism.Navigation.Xaml
{
    public static class Navigation
    {
        /// <summary>The navigation service of a page; a page made with new, outside navigation, gets one of its own.</summary>
        public static INavigationService GetNavigationService(Page page) => PageNavigationService.For(page) ?? PageNavigationService.ForNew(page);
    }
}
