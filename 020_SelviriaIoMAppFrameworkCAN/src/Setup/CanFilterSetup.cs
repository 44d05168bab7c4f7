/*
 * Collects CAN filter configurations during framework setup. All three public extensions go
 * through one private helper that fetches the `CanFilterSetup` part via `For` and adds to its
 * `Filters`, returning the original setup for chaining. `CanFrameworkSetup.DoApply` later copies
 * these filters into the resolved Zenvabex filter collection.
 */
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Core.Setup;
using System;

namespace Selviria.IoM.AppFramework.CAN.Setup
{
  public sealed class CanFilterSetup : FrameworkSetup
  {
    public IFilterConfigurationCollection Filters { get; } = new FilterConfigurationCollection();

    public CanFilterSetup(FrameworkSetup setup)
      : base(setup)
    {
    }
  }

  public static class CanFilterSetupExtensions
  {
    public static FrameworkSetup WithCANFilter(this FrameworkSetup setup, IFilterConfiguration filter)
    {
      return setup.WithCANFilter(f => f.Add(filter));
    }

    public static FrameworkSetup WithCANFilter(this FrameworkSetup setup, IFilterConfigurationSource filter)
    {
      return setup.WithCANFilter(f => f.Add(filter));
    }

    public static FrameworkSetup WithCANFilters(this FrameworkSetup setup, IFilterConfigurationCollection filters)
    {
      return setup.WithCANFilter(f => f.AddRange(filters));
    }

    private static FrameworkSetup WithCANFilter(this FrameworkSetup setup, Action<IFilterConfigurationCollection> apply)
    {
      if (setup == null)
        throw new ArgumentNullException(nameof(setup));

      apply(setup.For<CanFilterSetup>().Filters);

      return setup;
    }
  }
}
