/*
 * Supplies a set of filter configurations, which IFilterConfigurationCollection.Add can take in
 * one call.
 */
using System.Collections.Generic;

namespace Zenvabex.Can.Filters
{
    public interface IFilterConfigurationSource
    {
        IEnumerable<IFilterConfiguration> Configurations { get; }
    }
}
