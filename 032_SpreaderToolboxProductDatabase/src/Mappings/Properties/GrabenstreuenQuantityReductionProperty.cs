/*
 * Reuses BaseQuantityReductionProperty for the grabenstreuen key. The injected boundary decides
 * which boundary and machine sub-object the value is read from and written to.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrabenstreuenQuantityReductionProperty : BaseQuantityReductionProperty
{
    public GrabenstreuenQuantityReductionProperty(MachineSpecificBoundary machineSpecificBoundary) : base(machineSpecificBoundary)
    {
    }

    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRABENSTREUEN_QUANTITY_REDUCTION;
}
