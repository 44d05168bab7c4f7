/*
 * Reuses BaseQuantityReductionProperty for the grenzstreuen key. The boundary, the machine
 * sub-object and the fallback all come from the MachineSpecificBoundary passed to the constructor.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrenzstreuenQuantityReductionProperty : BaseQuantityReductionProperty
{
    public GrenzstreuenQuantityReductionProperty(MachineSpecificBoundary machineSpecificBoundary) : base(machineSpecificBoundary)
    {
    }

    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRENZSTREUEN_QUANTITY_REDUCTION;
}
