/*
 * One CAN filter entry, given as a 32-bit unsigned value and a mask.
 */
namespace Selviria.IoM.AppFramework.BLE.Filters;

public interface IFilterConfiguration
{
    uint Value { get; }
    uint Mask  { get; }
}
