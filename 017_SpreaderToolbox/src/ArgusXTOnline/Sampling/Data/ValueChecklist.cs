/*
 * Tracks which registered keys have been marked as checked, with keys split into a frequent and an
 * infrequent group. The registration methods return the same instance so calls can be chained, and
 * adding a duplicate key has no effect. Check records any key, registered or not. Clear removes
 * only the check marks and keeps the registrations for the next pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Data
{
    public class ValueChecklist<TKey>
    {
        private HashSet<TKey> _frequentItems = new HashSet<TKey>();
        private HashSet<TKey> _infrequentItems = new HashSet<TKey>();
        private HashSet<TKey> _checkedItems = new HashSet<TKey>();

        /// <summary>
        /// Evaluated lazily on each enumeration, and a key registered in both groups is listed
        /// twice because Concat keeps duplicates.
        /// </summary>
        public IEnumerable<TKey> PendingItems => _frequentItems.Concat(_infrequentItems).Where(i => !_checkedItems.Contains(i));
        /// <summary>
        /// An empty group counts as fully checked, because an empty set is a subset of any set.
        /// </summary>
        public bool AllFrequentItemsChecked => _frequentItems.IsSubsetOf(_checkedItems);
        public bool AllInfrequentItemsChecked => _infrequentItems.IsSubsetOf(_checkedItems);
        public bool AllItemsChecked => AllFrequentItemsChecked && AllInfrequentItemsChecked;

        public ValueChecklist<TKey> Frequent(TKey key)
        {
            _frequentItems.Add(key);
            return this;
        }
        public ValueChecklist<TKey> Frequent(IEnumerable<TKey> keys)
        {
            foreach (var key in keys)
                Frequent(key);
            return this;
        }

        public ValueChecklist<TKey> Infrequent(TKey key)
        {
            _infrequentItems.Add(key);
            return this;
        }
        public ValueChecklist<TKey> Infrequent(IEnumerable<TKey> keys)
        {
            foreach (var key in keys)
                Infrequent(key);
            return this;
        }

        public void Check(TKey key) => _checkedItems.Add(key);
        public void Clear() => _checkedItems.Clear();

        public bool Accepts(TKey key)
            => _frequentItems.Contains(key) || _infrequentItems.Contains(key);
    }
}
