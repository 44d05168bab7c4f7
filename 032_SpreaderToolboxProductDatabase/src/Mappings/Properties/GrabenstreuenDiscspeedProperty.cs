/*
 * Binds the grabenstreuen disc-speed key to BaseDiscspeedProperty, passing the machine-specific
 * boundary straight to the base constructor and adding nothing else.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrabenstreuenDiscspeedProperty : BaseDiscspeedProperty
{
    public GrabenstreuenDiscspeedProperty(MachineSpecificBoundary machineSpecificBoundary) : base(machineSpecificBoundary)
    {
    }

    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRABENSTREUEN_DISCSPEED;
}
