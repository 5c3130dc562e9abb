// Stand-in for Prism.Ioc, Prism.Forms and Prism.Unity.Forms: the container and the Prism application.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>A tab's page or view model: told when its tab is selected or left.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }

    public abstract class PrismApplicationBase : Application
    {
        private IContainerExtension _container;

        protected PrismApplicationBase() : this(null)
        {
        }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            ModalPopped += (s, e) => PageNavigationService.OnSystemBack(e.Modal, ModalPages.LastOrDefault() ?? MainPage);
            _container = CreateContainerExtension();
            // Prism also registers its own services at this point, such as INavigationService and
            // IEventAggregator. This stub registers only these four instances, so nothing is
            // registered for IEventAggregator.
            _container.RegisterInstance(typeof(IContainerProvider), _container);
            _container.RegisterInstance(typeof(IContainerRegistry), _container);
            _container.RegisterInstance(typeof(Application), this);
            _container.RegisterInstance(typeof(IPageDialogService), new PageDialogService());
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
                _container.Resolve(type, (typeof(INavigationService), CreateNavigationService(view as Page))));
            platformInitializer?.RegisterTypes(_container);
            RegisterTypes(_container);
            NavigationService = CreateNavigationService(null);
            OnInitialized();
        }

        public IContainerProvider Container => _container;

        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        private INavigationService CreateNavigationService(Page page) => new PageNavigationService(_container, this, page);
    }
}

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication() : base(null)
        {
        }

        protected PrismApplication(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }

    /// <summary>Prism's container on the served Unity container.</summary>
    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public void RegisterInstance(Type type, object instance) => _container.RegisterInstance(type, instance);

        public void RegisterSingleton(Type from, Type to) => _container.RegisterType(from, to, new ContainerControlledLifetimeManager());

        public void Register(Type from, Type to) => _container.RegisterType(from, to);

        public object Resolve(Type type) => _container.Resolve(type);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) =>
            _container.Resolve(type, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);

        void RegisterSingleton(Type from, Type to);

        void Register(Type from, Type to);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
            return registry;
        }

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            registry.Register(typeof(TFrom), typeof(TTo));
            return registry;
        }

        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            // The registry argument is not used. The view type goes only into the static
            // PageNavigationRegistry, whereas Prism also registers it in the container under the
            // navigation name.
            PageNavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView));
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            registry.RegisterForNavigation<TView>(name);
        }
    }
}

namespace Prism.Services
{
    /// <summary>Alerts and action sheets over the pages; the app only has it injected.</summary>
    public interface IPageDialogService
    {
    }

    internal class PageDialogService : IPageDialogService
    {
    }
}

namespace Prism.Services.Dialogs
{
    /// <summary>The app imports this namespace and uses nothing of it.</summary>
    public interface IDialogService
    {
    }
}

namespace Prism.Events
{
    /// <summary>The app imports this namespace and uses nothing of it.</summary>
    public interface IEventAggregator
    {
    }
}
