// Stand-in for Prism for .NET MAUI: registrations go into the app's service collection.
using Prism.Navigation;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class;
    }

    public interface IContainerProvider
    {
        T Resolve<T>();
    }

    class ContainerRegistry : IContainerRegistry
    {
        readonly IServiceCollection services;

        public ContainerRegistry(IServiceCollection services) => this.services = services;

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            services.AddSingleton(type, instance);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
            => Register(typeof(TView), null, name);

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class
            => Register(typeof(TView), typeof(TViewModel), name);

        IContainerRegistry Register(Type view, Type viewModel, string name)
        {
            NavigationRegistry.Add(name ?? view.Name, view, viewModel);
            services.AddTransient(view);
            if (viewModel != null) services.AddTransient(viewModel);
            return this;
        }
    }

    class ContainerProvider : IContainerProvider
    {
        readonly IServiceProvider services;

        public ContainerProvider(IServiceProvider services) => this.services = services;

        /// <summary>
        /// Any type not registered in the service collection throws here, concrete classes
        /// included; Prism's container can also build an unregistered concrete type.
        /// </summary>
        public T Resolve<T>() => services.GetRequiredService<T>();
    }
}

namespace Prism.Navigation
{
    /// <summary>Which page (and view model) each navigation name stands for.</summary>
    public static class NavigationRegistry
    {
        static readonly Dictionary<string, (Type View, Type ViewModel)> registrations = new();

        internal static void Add(string name, Type view, Type viewModel)
        {
            lock (registrations) registrations[name] = (view, viewModel);
        }

        public static (Type View, Type ViewModel)? Find(string name)
        {
            lock (registrations) return registrations.TryGetValue(name, out var r) ? r : null;
        }

        public static IReadOnlyCollection<string> Names
        {
            get { lock (registrations) return registrations.Keys.ToList(); }
        }
    }
}
