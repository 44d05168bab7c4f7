/*
 * Compares spreaders by value; MachineProfileEqualityComparer nests it for a profile's spreader.
 * After the identity, null and runtime-type checks, Equals compares the machine number with ==,
 * the identifiers and names case-insensitively, and both configurations through
 * MachineConfigurationEqualityComparer. It compares the drop-point limits as nullables and the
 * disc list element by element with DiscEqualityComparer. GetHashCode adds the same fields in the
 * same order with matching comparers.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Extensions.ListExtensions;

namespace SpreaderToolbox.EqualityComparer
{
    /// <summary>
    /// Gleichheits-Vergleicher, der lediglich die logische Gleichheit vergleicht.
    /// </summary>
    public sealed class SpreaderEqualityComparer : IEqualityComparer<Spreader>
    {
        #region Public Methods and Operators

        public bool Equals(Spreader x, Spreader y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            // Nullable.Equals treats two missing drop-point limits as equal and a missing limit
            // against a set one as unequal. Configuration and editConfiguration must each match
            // their counterpart separately.
            return x.machineNum == y.machineNum && string.Equals(x.machineId, y.machineId, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.serialNumber, y.serialNumber, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.id, y.id, StringComparison.InvariantCultureIgnoreCase) && new MachineConfigurationEqualityComparer().Equals(x.configuration, y.configuration) && new MachineConfigurationEqualityComparer().Equals(x.editConfiguration, y.editConfiguration) && string.Equals(x.name, y.name, StringComparison.InvariantCultureIgnoreCase) && Nullable.Equals(x.dropPointMax, y.dropPointMax) && Nullable.Equals(x.dropPointMin, y.dropPointMin) && string.Equals(x.machineType, y.machineType, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.settingsMachineType, y.settingsMachineType, StringComparison.InvariantCultureIgnoreCase) && x.discs.IsSequenceEqualTo(y.discs, new DiscEqualityComparer());
        }

        public int GetHashCode(Spreader obj)
        {
            HashCode hashCode = new HashCode();
            // A null obj throws on this first field access.
            hashCode.Add(obj.machineNum);
            hashCode.Add(obj.machineId, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.serialNumber, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.id, StringComparer.InvariantCultureIgnoreCase);
            // Both configurations go through the same comparer as in Equals, and a null
            // configuration adds 0.
            hashCode.Add(obj.configuration, new MachineConfigurationEqualityComparer());
            hashCode.Add(obj.editConfiguration, new MachineConfigurationEqualityComparer());
            hashCode.Add(obj.name, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.dropPointMax);
            hashCode.Add(obj.dropPointMin);
            hashCode.Add(obj.machineType, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.settingsMachineType, StringComparer.InvariantCultureIgnoreCase);
            // Discs are mixed in one at a time rather than folded first, so a null list and an
            // empty list both add nothing. Order still matters: discs A,B and B,A usually hash
            // differently.
            if (obj.discs != null)
            {
                DiscEqualityComparer discComparer = new DiscEqualityComparer();
                foreach (var disc in obj.discs)
                {
                    hashCode.Add(disc, discComparer);
                }
            }
            return hashCode.ToHashCode();
        }

        #endregion Public Methods and Operators
    }
}
