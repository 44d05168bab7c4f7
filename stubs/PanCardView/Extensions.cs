// Stands in for PanCardView.Extensions (PanCardView package not served): counting a non-generic sequence.
using System.Collections;

namespace PanCardView.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Number of items; a null sequence has none.</summary>
        public static int Count(this IEnumerable source)
        {
            if (source == null)
                return 0;
            if (source is ICollection collection)
                return collection.Count;
            var count = 0;
            foreach (var _ in source)
                count++;
            return count;
        }
    }
}
