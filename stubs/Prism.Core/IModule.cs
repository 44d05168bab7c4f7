// Stands in for Prism.Modularity.IModule (Prism.Core, not served): a unit that registers its types
// and starts once the container is built.
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
