/*
 * Immutable CAN acceptance filter, defined by a value, a mask and whether it targets extended
 * identifiers. Equality compares all three against any IFilterConfiguration, including other
 * implementations of it.
 */
using System;

namespace Zenvabex.Can.Filters
{
    public abstract class BaseFilterConfiguration : IFilterConfiguration, IEquatable<IFilterConfiguration>
    {
        protected BaseFilterConfiguration(uint value, uint mask, bool isExtendedCanId)
        {
            Value = value;
            Mask = mask;
            IsExtendedCanId = isExtendedCanId;
        }

        public uint Value { get; }

        public uint Mask { get; }

        public bool IsExtendedCanId { get; }

        public bool Equals(IFilterConfiguration other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Value == other.Value && Mask == other.Mask && IsExtendedCanId == other.IsExtendedCanId;
        }

        public override bool Equals(object obj)
        {
            if (obj is IFilterConfiguration otherConfig)
            {
                return Equals(otherConfig);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // IsExtendedCanId is left out of the hash. A standard filter and an extended filter
            // with the same value and mask therefore share a hash but still compare unequal. Equal
            // instances of this class always hash alike.
            return 1 ^ Value.GetHashCode() ^ Mask.GetHashCode();
        }

        public override string ToString()
        {
            // Both numbers print as eight hex digits; for example, the value 0x7E8 shows as
            // 000007E8.
            return !IsExtendedCanId
                ? $"Standard filter {Value:X8} with mask {Mask:X8}"
                : $"Extended filter {Value:X8} with mask {Mask:X8}";
        }
    }
}
