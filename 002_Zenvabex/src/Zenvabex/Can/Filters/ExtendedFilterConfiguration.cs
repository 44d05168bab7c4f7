/*
 * Builds a filter whose value and mask must both fit in 29 bits, and defines equality operators
 * that defer to Object.Equals.
 */
using System;

namespace Zenvabex.Can.Filters {
    public class ExtendedFilterConfiguration : BaseFilterConfiguration {
        public const uint MAX_VALUE = 0x1FFFFFFF;

        public ExtendedFilterConfiguration(uint value, uint mask): base(value, mask, true){
            // The base constructor has already run with these arguments. A value such as
            // 0x20000000 (bit 29 set) exceeds 0x1FFFFFFF and throws here.
            if(value > MAX_VALUE){
                throw new ArgumentException("Invalid filter value given. Has to be a 29 bit value", "value");
            }
            if(mask > MAX_VALUE){
                throw new ArgumentException("Invalid filter mask given. Has to be a 29 bit value", "mask");
            }
        }

        /// <summary>
        /// Object.Equals gives true for two nulls and false when only one side is null; otherwise
        /// it calls left.Equals(right).
        /// </summary>
        public static bool operator==(ExtendedFilterConfiguration left, ExtendedFilterConfiguration right){
            return Object.Equals(left, right);
        }

        public static bool operator!=(ExtendedFilterConfiguration left, ExtendedFilterConfiguration right){
            return !Object.Equals(left, right);
        }
    }
}
