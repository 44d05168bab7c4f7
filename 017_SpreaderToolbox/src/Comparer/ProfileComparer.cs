/*
 * Decides whether two machine profiles are the same. Profiles that both have an id match by id
 * alone. When either profile or id is missing, they match only if all of these agree: spreader id,
 * every speed and working width position by position, description, spreader name and creation
 * time.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SpreaderToolbox.Comparer
{
    public class ProfileComparer : IEqualityComparer<MachineProfile>
    {
        public bool Equals(MachineProfile x, MachineProfile y)
        {
            // Check whether the compared objects reference the same data. 
            if (Object.ReferenceEquals(x, y)) return true;

            // Check whether any of the compared objects is null. 
            if (x is null || x.id is null || y is null || y.id is null)
            {
                if (x != null)
                {
                    if (x.spreader?.id?.Equals(y?.spreader?.id) == true)
                    {
                        // Both flags start false, so profiles whose speed or width lists are empty
                        // or null never match on this path.
                        bool sameSpeeds = false;
                        bool sameWorkingWidth = false;
                        if (x?.speeds?.Count == y?.speeds?.Count && x.speeds != null) foreach (var speed in x.speeds) { if (y?.speeds != null) sameSpeeds = speed == y?.speeds[x.speeds.IndexOf(speed)]; if (!sameSpeeds) break; }
                        if (x?.workingWidths?.Count == y?.workingWidths?.Count && x?.workingWidths != null) foreach (var width in x?.workingWidths) { sameWorkingWidth = width == y.workingWidths[x.workingWidths.IndexOf(width)]; if (!sameWorkingWidth) break; }
                        if (sameSpeeds && sameWorkingWidth)
                        if (x != null && x.description?.Equals(y?.description) == true)
                        if (x.spreader?.name?.Equals(y.spreader?.name) == true)
                        return x.createdAt.Equals(y.createdAt);
                    }
                }
                return false;
            }

            // Check whether the ids are equal. 
            return x.id.Equals(y.id);
        }

        /// <summary>
        /// A profile with an id can equal one without, so no field is safe to hash and every
        /// profile shares one bucket.
        /// </summary>
        public int GetHashCode(MachineProfile obj)
        {
            return 0;
        }
    }
}
