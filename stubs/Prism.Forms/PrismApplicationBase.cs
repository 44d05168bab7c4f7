// Stands in for Prism.PrismApplicationBase and Prism.Ioc.IPlatformInitializer (Prism.Forms, not
// served): the Xamarin.Forms application that builds the container, lets the platform and then the
// app register their types, and starts the app.
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Registers what a platform head provides; runs before the app's own RegisterTypes.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        /// <summary>
        /// The name the page navigation service is also registered under.
        /// </summary>
        public const string NavigationServiceName = "PageNavigationService";

        private IContainerExtension _containerExtension;

        /// <summary>
        /// Builds the container, which resolves itself as IContainerProvider and IContainerRegistry
        /// and can be resolved from while types are registered; then the platform initializer
        /// registers, then RegisterTypes, then OnInitialized runs. A modal page popped without a
        /// navigation service tells the pages as a navigation back does.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer platformInitializer = null)
        {
            _containerExtension = CreateContainerExtension();
            _containerExtension.RegisterInstance(typeof(IContainerProvider), _containerExtension);
            _containerExtension.RegisterInstance(typeof(IContainerRegistry), _containerExtension);
            _containerExtension.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            _containerExtension.Register(typeof(INavigationService), typeof(PageNavigationService));
            _containerExtension.Register(typeof(INavigationService), typeof(PageNavigationService), NavigationServiceName);
            ModalPopped += (sender, e) => PageNavigationService.OnModalPopped(e.Modal);

            platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            OnInitialized();
        }

        public new static PrismApplicationBase Current => (PrismApplicationBase)Application.Current;

        public IContainerProvider Container => _containerExtension;

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
