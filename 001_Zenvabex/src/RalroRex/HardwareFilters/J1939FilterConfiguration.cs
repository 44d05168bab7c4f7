/*
 * Supplies four receive filters, one per transport-protocol or address-management PGN constant,
 * each paired with MASK_PGN. Under that mask only bits 16–23 count, so 0xEA12FF and 0xEA0000 fall
 * into the same filter.
 */
using System.Collections.Generic;
using Zenvabex.Can.Filters;

namespace RalroRex.HardwareFilters
{
    public sealed class J1939FilterConfiguration : IFilterConfigurationSource
    {
        public const uint MASK_PGN = 0xFF0000;
        public const uint PGN_ADDRESSREQUEST = 0xEA0000;
        public const uint PGN_ADDRESSCLAIMED = 0xEE0000;
        public const uint PGN_TP_DATATRANSFER = 0xEB0000;
        public const uint PGN_TP_CONNECTIONMANAGEMENT = 0xEC0000;

        /// <summary>
        /// An iterator: every enumeration builds four new filter objects in this fixed order.
        /// </summary>
        public IEnumerable<IFilterConfiguration> Configurations
        {
            get
            {
                yield return new ExtendedFilterConfiguration(PGN_ADDRESSREQUEST, MASK_PGN);
                yield return new ExtendedFilterConfiguration(PGN_ADDRESSCLAIMED, MASK_PGN);
                yield return new ExtendedFilterConfiguration(PGN_TP_DATATRANSFER, MASK_PGN);
                yield return new ExtendedFilterConfiguration(PGN_TP_CONNECTIONMANAGEMENT, MASK_PGN);
            }
        }
    }
}
