// Stand-in for Prism for .NET MAUI: UsePrism and the window it opens.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;

namespace Prism
{
    public class PrismAppBuilder
    {
        internal readonly List<Action<IContainerRegistry>> Registrations = new();
        internal readonly List<Action<IContainerProvider>> Initializers = new();
        internal Func<INavigationService, Task> WindowNavigation;

        public PrismAppBuilder RegisterTypes(Action<IContainerRegistry> registerTypes)
        {
            Registrations.Add(registerTypes);
            return this;
        }

        public PrismAppBuilder OnInitialized(Action<IContainerProvider> onInitialized)
        {
            Initializers.Add(onInitialized);
            return this;
        }

        public PrismAppBuilder CreateWindow(Func<INavigationService, Task> createWindow)
        {
            WindowNavigation = createWindow;
            return this;
        }
    }

    public static class PrismAppExtensions
    {
        public static MauiAppBuilder UsePrism(this MauiAppBuilder builder, Action<PrismAppBuilder> configure)
        {
            var prism = new PrismAppBuilder();
            configure(prism);
            var registry = new ContainerRegistry(builder.Services);
            // A plain NavigationPage is registered under its own name; Prism registers its own
            // navigation page there, whose back button goes through Prism's navigation so pages
            // and view models get their callbacks.
            registry.RegisterForNavigation<NavigationPage>();
            prism.Registrations.ForEach(r => r(registry));
            builder.Services.AddSingleton<IEventAggregator, EventAggregator>();
            builder.Services.AddSingleton<IPageDialogService, PageDialogService>();
            builder.Services.AddScoped<NavigationServiceHolder>();
            builder.Services.AddTransient(sp => sp.GetRequiredService<NavigationServiceHolder>().Service);
            builder.Services.AddSingleton<IWindowCreator>(new PrismWindowCreator(prism));
            return builder;
        }
    }

    class PrismWindowCreator : IWindowCreator
    {
        readonly PrismAppBuilder prism;

        public PrismWindowCreator(PrismAppBuilder prism) => this.prism = prism;

        public Window CreateWindow(Application app, IActivationState activationState)
        {
            var services = activationState.Context.Services;
            var container = new ContainerProvider(services);
            prism.Initializers.ForEach(i => i(container));
            var window = new Window();
            var navigation = new PageNavigationService(services, window);
            if (prism.WindowNavigation != null)
                app.Dispatcher.Dispatch(async () => await prism.WindowNavigation(navigation));
            return window;
        }
    }
}
