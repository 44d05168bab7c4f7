/*
 * Configures CAN for the framework in two phases. `WithCAN` calls a `SetupCAN` overload, which
 * creates the Zenvabex configurator once and registers a built-in or custom driver, keeping an
 * optional driver configurator and filters. `DoApply` then selects the driver, runs the
 * configurator, copies the collected filters, and initializes the hardware. A second `SetupCAN` on
 * the same instance throws.
 */
using Zenvabex;
using Zenvabex.API.Can;
using Selviria.IoM.AppFramework.CAN.Adapters;
using Selviria.IoM.AppFramework.Core.Setup;
using System;

namespace Selviria.IoM.AppFramework.CAN.Setup
{
  public class CanFrameworkSetup : FrameworkSetup, IDisposable
  {
    /// <summary>
    /// Set only by `Zenvabex()`. Non-null means CAN has been set up, and it stays so until
    /// `Dispose` clears it.
    /// </summary>
    private ZenvabexConfigurationAdapter? zenvabexConfigurator;
    private CanDriverConfigurator? driverConfigurator;

    public CanFrameworkSetup(FrameworkSetup setup)
      : base(setup)
    {
    }

    /// <summary>
    /// Requires a `SetupCAN` overload to have run first. Hardware `Init` comes last so it starts
    /// with the chosen driver, its configuration and all filters already in place.
    /// </summary>
    protected override void DoApply()
    {
      this.zenvabexConfigurator!.SetCanDriver();

      // Skipped when no configurator was given, leaving the resolved driver configuration at its
      // defaults.
      this.driverConfigurator?.Invoke(Resolve<ICanDriverConfiguration>());

      var filters = For<CanFilterSetup>().Filters;
      Resolve<Zenvabex.Can.Filters.IFilterConfigurationCollection>().AddRange(filters);

      Resolve<ICanHardware>().Init();
    }

    /// <summary>
    /// Guards against a second setup, e.g. calling `WithCAN` twice on the same setup instance.
    /// </summary>
    private ZenvabexConfigurationAdapter Zenvabex()
    {
      if (this.zenvabexConfigurator != null)
      {
        throw new InvalidOperationException("One can't setup CAN more than once");
      }

      return this.zenvabexConfigurator = new ZenvabexConfigurationAdapter(this);
    }

    /// <summary>
    /// Repeated calls do nothing after the first, because the field is cleared to null.
    /// </summary>
    public void Dispose()
    {
      if (this.zenvabexConfigurator == null)
      {
        return;
      }

      this.zenvabexConfigurator.Dispose();
      this.zenvabexConfigurator = null;
    }

    internal CanFrameworkSetup SetupCAN(CanDriverType driver, CanDriverConfigurator? configurator = null, Zenvabex.Can.Filters.IFilterConfigurationCollection? filters = null)
    {
      // Other has no driver to register, so custom drivers must use the generic overload.
      if (driver == CanDriverType.Other)
      {
        throw new ArgumentException($"To register driver of type {driver} you have to use method {nameof(SetupCAN)} with generic type of driver implementation.");
      }

      // Installs Zenvabex without its dummy driver, then registers the services for the named
      // built-in driver type.
      Zenvabex()
        .Install(withDummyDriver: false);

      this.zenvabexConfigurator!.RegisterCanDriverServices(driver);

      this.driverConfigurator = configurator;

      if (filters != null)
      {
        this.WithCANFilters(filters);
      }

      return this;
    }

    internal CanFrameworkSetup SetupCAN<TDriver>(CanDriverConfigurator? configurator = null, Zenvabex.Can.Filters.IFilterConfigurationCollection? filters = null)
      where TDriver : class, Zenvabex.Can.ICanDriver
    {
      // Installs Zenvabex with the caller's driver type instead of a built-in one, which is the
      // only route for `CanDriverType.Other`.
      Zenvabex()
        .Setup<TDriver>();

      this.driverConfigurator = configurator;

      if (filters != null)
      {
        this.WithCANFilters(filters);
      }

      return this;
    }
  }

  public static class CanFrameworkSetupExtensions
  {
    public static CanFrameworkSetup WithCAN(this FrameworkSetup setup, CanDriverType driver, CanDriverConfigurator? driverConfigurator = null, Zenvabex.Can.Filters.IFilterConfigurationCollection? filters = null)
    {
      if (setup == null)
        throw new ArgumentNullException(nameof(setup));

      return setup.For<CanFrameworkSetup>().SetupCAN(driver, driverConfigurator, filters);
    }

    public static CanFrameworkSetup WithCAN<TDriver>(this FrameworkSetup setup, CanDriverConfigurator? driverConfigurator = null, Zenvabex.Can.Filters.IFilterConfigurationCollection? filters = null)
      where TDriver : class, Zenvabex.Can.ICanDriver
    {
      if (setup == null)
        throw new ArgumentNullException(nameof(setup));

      return setup.For<CanFrameworkSetup>().SetupCAN<TDriver>(driverConfigurator, filters);
    }
  }
}
