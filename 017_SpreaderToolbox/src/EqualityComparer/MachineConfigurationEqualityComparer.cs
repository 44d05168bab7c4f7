/*
 * Compares machine configurations by value; SpreaderEqualityComparer nests it for a spreader's two
 * configurations. Equals handles identity and nulls first, requires the exact same runtime type,
 * then compares the scalar fields with ==. The two text fields are compared case-insensitively
 * under the invariant culture, and the disc lists element by element with DiscEqualityComparer.
 * GetHashCode mirrors Equals field for field, using the same comparers for the strings and discs.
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
    internal sealed class MachineConfigurationEqualityComparer : IEqualityComparer<MachineConfiguration>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Two nulls are equal through the reference check, while a null against a non-null is
        /// unequal. A derived instance never equals a base instance, even with the same field
        /// values.
        /// </summary>
        public bool Equals(MachineConfiguration x, MachineConfiguration y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            // The && chain stops at the first differing field. Any field compared here needs an
            // equivalent entry in GetHashCode; otherwise, for example, descriptions "ABC" and
            // "abc" would be equal yet could hash differently.
            return x.hydro == y.hydro && x.limiter == y.limiter && x.autoTs == y.autoTs && x.borderSpreadDisc == y.borderSpreadDisc && x.bedSpreadDeflector == y.bedSpreadDeflector && x.borderSpreadDeflector == y.borderSpreadDeflector && x.argusTwin == y.argusTwin && x.windControl == y.windControl && x.argusXt == y.argusXt && x.weighCellSpreader == y.weighCellSpreader && x.flowControl == y.flowControl && x.bluetooth == y.bluetooth && x.sectionControl == y.sectionControl && x.discs.IsSequenceEqualTo(y.discs, new DiscEqualityComparer()) && string.Equals(x.description, y.description, StringComparison.InvariantCultureIgnoreCase) && x.electronicSliderControl == y.electronicSliderControl && x.zaSpreader == y.zaSpreader && x.dropPoint == y.dropPoint && string.Equals(x.calFunction, y.calFunction, StringComparison.InvariantCultureIgnoreCase) && x.zgbBeltFloorDosage == y.zgbBeltFloorDosage && x.mergedSliderControl == y.mergedSliderControl;
        }

        public int GetHashCode(MachineConfiguration obj)
        {
            HashCode hashCode = new HashCode();
            // A null obj throws on this first field access.
            hashCode.Add(obj.hydro);
            hashCode.Add(obj.limiter);
            hashCode.Add(obj.autoTs);
            hashCode.Add(obj.borderSpreadDisc);
            hashCode.Add(obj.bedSpreadDeflector);
            hashCode.Add(obj.borderSpreadDeflector);
            hashCode.Add(obj.argusTwin);
            hashCode.Add(obj.windControl);
            hashCode.Add(obj.argusXt);
            hashCode.Add(obj.weighCellSpreader);
            hashCode.Add(obj.flowControl);
            hashCode.Add(obj.bluetooth);
            hashCode.Add(obj.sectionControl);
            // A null disc list and an empty one both add nothing, so they hash the same. Discs are
            // mixed in one by one, so the order A,B usually hashes differently from B,A.
            if (obj.discs != null)
            {
                DiscEqualityComparer discComparer = new DiscEqualityComparer();
                foreach (var disc in obj.discs) hashCode.Add(disc, discComparer);
            }
            // The case-insensitive string comparer keeps this in line with the
            // InvariantCultureIgnoreCase check in Equals.
            hashCode.Add(obj.description, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.electronicSliderControl);
            hashCode.Add(obj.zaSpreader);
            hashCode.Add(obj.dropPoint);
            hashCode.Add(obj.calFunction, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.zgbBeltFloorDosage);
            hashCode.Add(obj.mergedSliderControl);
            return hashCode.ToHashCode();
        }

        #endregion Public Methods and Operators
    }
}
