/*
 * A fixed collection of table row items, copied from the given items and read-only afterwards; one
 * constructor checks the item count against an expected count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.IoM.UIFramework.ViewModels.Table
{
    public sealed class Row<T> : IReadOnlyCollection<T>
    {
        private readonly List<T> list;

        /// <summary>
        /// Throws ArgumentException when the counts differ: new Row&lt;string&gt;(3, "a", "b")
        /// fails, while three items pass. ToList copies the items, so later changes to the passed
        /// array do not reach the row.
        /// </summary>
        public Row(int count, params T[] listItems)
        {
            list = listItems.ToList();

            if (list.Count != count)
            {
                throw new ArgumentException($"{nameof(Row<T>)}: Can not create list because list must count {count}.");
            }
        }

        /// <summary>
        /// Uses the array's own length as the expected count, so the check always passes.
        /// </summary>
        public Row(params T[] listItems) : this(listItems.Length, listItems)
        {
        }

        #region IReadOnlyCollection<T>

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => list.Count;

        #endregion
    }
}
