/*
 * A collection of CAN filter configurations with a CollectionChanged event. It also accepts bulk
 * adds, either from a sequence or from an IFilterConfigurationSource.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Can.Filters
{
    public interface IFilterConfigurationCollection : ICollection<Zenvabex.Can.Filters.IFilterConfiguration>
    {
        event EventHandler<System.ComponentModel.CollectionChangeEventArgs> CollectionChanged;
        void AddRange(IEnumerable<IFilterConfiguration> configurations);
        void Add(IFilterConfigurationSource configurations);
    }
}
