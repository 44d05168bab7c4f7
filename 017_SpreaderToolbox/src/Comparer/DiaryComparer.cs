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
            // Equals matches by id, or by guid when either id is missing, so a diary with an id
            // can equal one without; no field can be hashed and all diaries share one hash.
            return 0;
        }
    }
}
