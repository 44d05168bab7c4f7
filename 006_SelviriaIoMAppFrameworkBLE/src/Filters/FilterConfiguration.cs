/*
 * Holds an unchanging value and mask pair for a CAN identifier filter, and compares instances by
 * those two fields, so equal pairs count as the same filter.
 */
using System;
using Zenvabex.Can.Filters;

namespace Selviria.IoM.AppFramework.BLE.Filters
{
    public class FilterConfiguration : IEquatable<FilterConfiguration>, IFilterConfiguration
    {
        public FilterConfiguration(uint value, uint mask) {
            Value = value;
            Mask = mask;
        }

        public uint Value { get; }
        public uint Mask { get; }
        /// <summary>
        /// Always reports an extended identifier, whatever the value or mask.
        /// </summary>
        public bool IsExtendedCanId => true;

        public override string ToString() {
            // Both print as eight hex digits: value 0x1F with mask 0xFF gives "Filter 0000001F
            // with mask 000000FF".
            return $"Filter {Value:X8} with mask {Mask:X8}";
        }
        
        public bool Equals(FilterConfiguration other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            return Value == other.Value && Mask == other.Mask;
        }

        public override bool Equals(object obj) {
            var other = obj as FilterConfiguration;
            return other != null && Equals(other);
        }

        public override int GetHashCode() {
            return HashCode.Combine(Value, Mask);
        }

        public static bool operator ==(FilterConfiguration left, FilterConfiguration right) {
            // Resolves to static object.Equals, which returns true for two nulls and false for one
            // null before calling the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(FilterConfiguration left, FilterConfiguration right) {
            return !Equals(left, right);
        }
    }
}
