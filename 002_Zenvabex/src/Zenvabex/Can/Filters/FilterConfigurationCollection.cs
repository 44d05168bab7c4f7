using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zenvabex.Can.Filters
{
    /// <summary>
    /// The receive filters of the CAN driver. CollectionChanged is raised before a change is made,
    /// so a handler that throws (see <see cref="RefuseCollectionChanges"/>) keeps the collection as
    /// it is, e.g. while a driver has applied the filters to its hardware.
    /// </summary>
    public class FilterConfigurationCollection : IFilterConfigurationCollection
    {
        private readonly List<IFilterConfiguration> configurations = new List<IFilterConfiguration>();

        public event EventHandler<CollectionChangeEventArgs> CollectionChanged;

        public int Count => configurations.Count;

        public bool IsReadOnly => false;

        public static void RefuseCollectionChanges(object sender, CollectionChangeEventArgs e)
        {
            throw new InvalidOperationException("The CAN filters can not be changed while the driver is initialized.");
        }

        public void Add(IFilterConfiguration item)
        {
            // The event comes before the duplicate check, so adding an item that is already
            // present still raises it and can still be refused.
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, item));
            if (!configurations.Contains(item))
            {
                configurations.Add(item);
            }
        }

        public void AddRange(IEnumerable<IFilterConfiguration> items)
        {
            // Items are added one at a time. If a handler throws partway through, the earlier
            // items stay added.
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Add(IFilterConfigurationSource source) => AddRange(source.Configurations);

        public void Clear()
        {
            // Clear reports a single Refresh with a null element rather than one Remove per item.
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
            configurations.Clear();
        }

        public bool Contains(IFilterConfiguration item) => configurations.Contains(item);

        public void CopyTo(IFilterConfiguration[] array, int arrayIndex) => configurations.CopyTo(array, arrayIndex);

        public bool Remove(IFilterConfiguration item)
        {
            // Raised even when the item is absent, in which case Remove returns false.
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, item));
            return configurations.Remove(item);
        }

        public IEnumerator<IFilterConfiguration> GetEnumerator() => configurations.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
