/*
 * Connects the framework's dependency container to the Zenvabex configurator. The constructor
 * registers a wrapped container and the logging adapter first, so `Setup` can then install a
 * caller-chosen CAN driver type on top of them.
 */
using Zenvabex.API;
using Zenvabex.Can;
using Selviria.IoM.AppFramework.Core.IoC;

namespace Selviria.IoM.AppFramework.CAN.Adapters
{
  internal sealed class ZenvabexConfigurationAdapter : ZenvabexConfigurator
  {
    private readonly ZenvabexDependencyContainerAdapter container;

    public ZenvabexConfigurationAdapter(IDependencyContainer dependencyContainer)
    {
      this.container = new ZenvabexDependencyContainerAdapter(dependencyContainer);

      this.RegisterIOC(this.container);
      this.RegisterLogger<ZenvabexLoggingAdapter>();
    }

    public void Setup<TDriver>() where TDriver : class, ICanDriver
    {
      this.InstallWithOtherCanDriverType<TDriver>();
    }
  }
}
