/*
 * A single CAN acceptance filter, given as Value and Mask, for either standard or extended
 * identifiers.
 */
namespace Zenvabex.Can.Filters
{
    public interface IFilterConfiguration
    {
        uint Value { get; }
        uint Mask { get; }
        bool IsExtendedCanId { get; }
    }
}
