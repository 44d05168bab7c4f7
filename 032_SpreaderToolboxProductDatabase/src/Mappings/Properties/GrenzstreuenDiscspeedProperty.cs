/*
 * Binds the grenzstreuen disc-speed key to BaseDiscspeedProperty, passing the machine-specific
 * boundary straight to the base constructor and adding nothing else.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrenzstreuenDiscspeedProperty : BaseDiscspeedProperty
{
    public GrenzstreuenDiscspeedProperty(MachineSpecificBoundary machineSpecificBoundary) : base(machineSpecificBoundary)
    {
    }

    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRENZSTREUEN_DISCSPEED;
}
