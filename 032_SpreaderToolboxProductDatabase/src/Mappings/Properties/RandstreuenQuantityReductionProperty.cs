/*
 * Specializes the shared quantity-reduction mapping for the randstreuen key, passing the
 * MachineSpecificBoundary it receives straight to the base class.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class RandstreuenQuantityReductionProperty(MachineSpecificBoundary machineSpecificBoundary)
    : BaseQuantityReductionProperty(machineSpecificBoundary)
{
    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.RANDSTREUEN_QUANTITY_REDUCTION;
}
