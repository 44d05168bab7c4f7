/*
 * Registers the J1939 stack during framework setup. It adds a fresh configuration section with
 * default packet counts and a singleton client configuration built from the given name and
 * address. It then registers `IJ1939` as either the plain or the supervising implementation, and
 * adds the J1939 CAN filter source through `WithCANFilter`.
 */
using Zenvabex.API.J1939;
using Zenvabex.Can.Filters;
using RalroRex.HardwareFilters;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.CAN.Configuration;
using Selviria.IoM.AppFramework.CAN.Supervision;
using System;

namespace Selviria.IoM.AppFramework.CAN.Setup
{
  public sealed class J1939FrameworkSetup : FrameworkSetup
  {
    public J1939FrameworkSetup(FrameworkSetup setup)
      : base(setup)
    {
    }

    internal J1939FrameworkSetup SetupJ1939(J1939Name name, byte address, bool withSupervision)
    {
      var j1939ClientConfiguration = new J1939ConfigurationSection();
      // Stored under its interface, which is where the `J1939` and `SupervisingJ1939` constructors
      // look it up with `GetSection`.
      Configuration.AddSection<IJ1939ConfigurationSection>(j1939ClientConfiguration);

      RegisterSingleton<IJ1939ClientConfiguration>(new J1939ClientConfiguration(name, address));

      // Both choices are singletons behind the same `IJ1939`, so consumers cannot tell which one
      // they received.
      if (withSupervision)
      {
        RegisterSingleton<IJ1939, SupervisingJ1939>();
      }
      else
      {
        RegisterSingleton<IJ1939, J1939>();
      }

      this.WithCANFilter((IFilterConfigurationSource)new J1939FilterConfiguration());

      return this;
    }
  }

  public static class J1939FrameworkSetupExtensions
  {
    public static J1939FrameworkSetup WithJ1939(this FrameworkSetup setup, J1939Name name, byte address, bool withSupervision = false)
    {
      if (setup == null)
        throw new ArgumentNullException(nameof(setup));

      return setup.For<J1939FrameworkSetup>().SetupJ1939(name, address, withSupervision);
    }
  }
}
