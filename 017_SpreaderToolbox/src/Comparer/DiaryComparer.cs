using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SpreaderToolbox.Comparer
{
    public class DiaryComparer : IEqualityComparer<Diary>
    {
        public bool Equals(Diary x, Diary y)
        {
            // Check whether the compared objects reference the same data. 
            if (Object.ReferenceEquals(x, y)) return true;

            // Check whether any of the compared objects is null. 
            if (x is null || x.id is null || y is null || y.id is null)
            {
                if (x == null) return false;
                // When either id is missing, equality falls back to the guid; a null guid on x
                // never matches.
                return x.guid?.Equals(y?.guid) == true;
            }

            // Check whether the ids are equal. 
            return x.id.Equals(y.id);
        }

        public int GetHashCode(Diary obj)
        {
            // Hashes by guid only, so two diaries equal by id but with different guids can hash
            // differently.
            return obj.guid?.GetHashCode() ?? 0;
        }
    }
}
