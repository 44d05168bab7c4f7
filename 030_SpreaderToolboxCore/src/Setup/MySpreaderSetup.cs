namespace SpreaderToolbox.Core.Setup
{
    using System;
    using Microsoft.Extensions.Logging;
    using Prism.Ioc;
    using Selviria.IoM.AppFramework.Core.IoC;
    using Selviria.IoM.AppFramework.Core.Setup;
    using SpreaderToolbox.Core.DependencyContainer;
    using Xamarin.Forms;

    /// <summary>
    /// One step of the app's setup chain (the base of the toolbox, QR and calibration aid setups).
    /// It is itself the chain's dependency container, so it can be handed to the framework setup.
    /// Apply runs DoApply of every setup of the chain once, in the order they were made.
    /// </summary>
    public class MySpreaderSetup : FrameworkSetup
    {
        private readonly IDependencyContainer container;

        internal MySpreaderSetup(FrameworkSetup setup, IDependencyContainer container) : base(setup)
        {
            this.container = container;
        }

        protected MySpreaderSetup(MySpreaderSetup setup) : base(setup)
        {
            container = setup.container;
        }

        public ILoggerFactory LoggerFactory => Log;

        /// <summary>
        /// Navigation needs Prism's registry: only a Prism backed container can register pages.
        /// </summary>
        private IContainerRegistry Registry => (container as PrismIocContainerRegistryDependencyContainer)?.Registry
            ?? throw new InvalidOperationException("Pages can only be registered in a Prism container");

        public void RegisterForNavigation<TView>() where TView : Page => Registry.RegisterForNavigation<TView>();

        public void RegisterForNavigation<TView, TViewModel>() where TView : Page where TViewModel : class => Registry.RegisterForNavigation<TView, TViewModel>();

        /// <summary>
        /// One shared instance of the implementation serves every listed service type.
        /// </summary>
        public void RegisterManySingleton(Type implementationType, params Type[] serviceTypes) => Registry.RegisterManySingleton(implementationType, serviceTypes);
    }
}
