/*
 * Builds an 11-bit filter, passing false to the base where the 29-bit variant passes true, with
 * operators that tolerate null operands.
 */
using System;

namespace Zenvabex.Can.Filters {
    public class StandardFilterConfiguration : BaseFilterConfiguration{
        public const uint MAX_VALUE = 0x7FF;

        public StandardFilterConfiguration(uint value, uint mask): base(value, mask, false){
            // 0x7FF is 2047, so 0x800 throws, after the base constructor has already received it.
            if(value > MAX_VALUE){
                throw new ArgumentException("Invalid filter value given. Has to be a 11 bit value", "value");
            }
            if(mask > MAX_VALUE){
                throw new ArgumentException("Invalid filter mask given. Has to be a 11 bit value", "mask");
            }
        }

        /// <summary>
        /// Null operands are resolved by Object.Equals before any instance Equals runs, so
        /// comparing against null never throws.
        /// </summary>
        public static bool operator==(StandardFilterConfiguration left, StandardFilterConfiguration right){
            return Object.Equals(left, right);
        }

        public static bool operator!=(StandardFilterConfiguration left, StandardFilterConfiguration right){
            return !Object.Equals(left, right);
        }
    }
}
