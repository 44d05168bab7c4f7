/*
 * Compares machine profiles by value, descending into the nested spreader via
 * SpreaderEqualityComparer and into notes via NoteEqualityComparer. Equals handles identity and
 * nulls, requires identical runtime types, then compares ids, flags and timestamps with ==, text
 * fields case-insensitively under the invariant culture, and each list element by element.
 * GetHashCode combines the same fields. Each list is first folded into a single number by
 * GetSequenceHashCode.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Extensions.ListExtensions;

namespace SpreaderToolbox.EqualityComparer
{
    /// <summary>
    /// Gleichheits-Vergleicher, der lediglich die logische Gleichheit vergleicht.
    /// </summary>
    public sealed class MachineProfileEqualityComparer : IEqualityComparer<MachineProfile>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Two nulls are equal, one null is not, and differing runtime types are never equal.
        /// </summary>
        public bool Equals(MachineProfile x, MachineProfile y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            // Short-circuiting means the cheap profile id check runs before the nested spreader
            // comparison, and any later field is skipped once one differs.
            return x.machineProfileId == y.machineProfileId && new SpreaderEqualityComparer().Equals(x.spreader, y.spreader) && x.speeds.IsSequenceEqualTo(y.speeds, null) && x.workingWidth.IsSequenceEqualTo(y.workingWidth, null) && x.workingWidths.IsSequenceEqualTo(y.workingWidths, null) && string.Equals(x.description, y.description, StringComparison.InvariantCultureIgnoreCase) && x.useForWeb == y.useForWeb && x.countriesInclude.IsSequenceEqualTo(y.countriesInclude, null) && x.countriesExclude.IsSequenceEqualTo(y.countriesExclude, null) && x.useForSpreadTable == y.useForSpreadTable && string.Equals(x.imageId, y.imageId, StringComparison.InvariantCultureIgnoreCase) && x.published == y.published && string.Equals(x.discGroup, y.discGroup, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.unitType, y.unitType, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.publicName, y.publicName, StringComparison.InvariantCultureIgnoreCase) && x.UseMaxWorkingWidth == y.UseMaxWorkingWidth && x.deletedAt == y.deletedAt && x.lockedAt == y.lockedAt && string.Equals(x.id, y.id, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.author, y.author, StringComparison.InvariantCultureIgnoreCase) && x.createdAt == y.createdAt && x.alteredAt == y.alteredAt && x.notes.IsSequenceEqualTo(y.notes, new NoteEqualityComparer()) && x.revision == y.revision && string.Equals(x.collection, y.collection, StringComparison.InvariantCultureIgnoreCase) && x.collectionId == y.collectionId && x.confidential == y.confidential;
        }

        public int GetHashCode(MachineProfile obj)
        {
            HashCode hashCode = new HashCode();
            // A null obj throws on this first field access.
            hashCode.Add(obj.machineProfileId);
            // HashCode.Add with a comparer adds 0 for a null spreader; otherwise it uses the same
            // comparer as Equals.
            hashCode.Add(obj.spreader, new SpreaderEqualityComparer());
            // Each list contributes one folded value, so a null list and an empty list both add 0
            // here.
            hashCode.Add(GetSequenceHashCode(obj.speeds, null));
            hashCode.Add(GetSequenceHashCode(obj.workingWidth, null));
            hashCode.Add(GetSequenceHashCode(obj.workingWidths, null));
            hashCode.Add(obj.description, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.useForWeb);
            hashCode.Add(GetSequenceHashCode(obj.countriesInclude, null));
            hashCode.Add(GetSequenceHashCode(obj.countriesExclude, null));
            hashCode.Add(obj.useForSpreadTable);
            hashCode.Add(obj.imageId, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.published);
            hashCode.Add(obj.discGroup, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.unitType, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.publicName, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.UseMaxWorkingWidth);
            hashCode.Add(obj.deletedAt);
            hashCode.Add(obj.lockedAt);
            hashCode.Add(obj.id, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.author, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.createdAt);
            hashCode.Add(obj.alteredAt);
            // Notes are hashed with NoteEqualityComparer, matching the comparer used for them in
            // Equals.
            hashCode.Add(GetSequenceHashCode(obj.notes, new NoteEqualityComparer()));
            hashCode.Add(obj.revision);
            hashCode.Add(obj.collection, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.collectionId);
            hashCode.Add(obj.confidential);
            return hashCode.ToHashCode();
        }

        #endregion Public Methods and Operators

        /// <summary>
        /// Folds a sequence into a position-sensitive value: hash = hash * 31 + elementHash. For
        /// element hashes 1 and 2: 0*31+1 = 1, then 1*31+2 = 33. The reversed order gives 2*31+1 =
        /// 63.
        /// </summary>
        private static int GetSequenceHashCode<T>(IEnumerable<T> items, IEqualityComparer<T> comparer)
        {
            // A null sequence yields 0, the same as an empty one.
            if (items == null) return 0;
            // The element type's default comparer applies when none is passed, as for the speed,
            // width and country lists.
            comparer = comparer ?? EqualityComparer<T>.Default;
            int hash = 0;
            // For long lists or large element hashes, the multiplication wraps on overflow instead
            // of throwing.
            unchecked
            {
                foreach (T item in items)
                {
                    // Null elements contribute 0 but still shift the running hash by the factor
                    // 31.
                    hash = hash * 31 + (item == null ? 0 : comparer.GetHashCode(item));
                }
            }
            return hash;
        }
    }
}
