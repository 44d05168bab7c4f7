namespace Selviria.IoM.AppFramework.BLE.Filters;

/// <summary>
/// Represents the filter values in adapter's internal board. Each value represents the filter slot on which the actual filter configuration must be preset so that the filter itself can function properly <see cref="IFilterConfiguration"/>
/// </summary>
internal enum FilterSlot : byte
{
    /// <summary>
    /// Special value for all stuff that was not configured before and might not match these limits
    /// </summary>
    UNDEFINED = 255,
    /// <summary>
    /// The minimal slot number in this internal Can2Bt board
    /// </summary>
    SLOT_03 = 2,
    /// <summary>
    /// Slot names run one ahead of their values; SLOT_04 is 3, for example.
    /// </summary>
    SLOT_04 = 3,
    SLOT_05 = 4,
    SLOT_06 = 5,
    SLOT_07 = 6,
    SLOT_08 = 7,
    SLOT_09 = 8,
    SLOT_10 = 9,
    SLOT_11 = 10,
    SLOT_12 = 11,
    SLOT_13 = 12,
    /// <summary>
    /// The maximal slot number in this internal Can2Bt board
    /// </summary>
    SLOT_14 = 13
}
