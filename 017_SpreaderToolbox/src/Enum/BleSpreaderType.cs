/*
 * Bluetooth spreader kinds with fixed values: AutoTs 0, Vset 1, Other 2.
 */
namespace SpreaderToolbox.Enum
{
    public enum BleSpreaderType
    {
        AutoTs = 0,

        Vset = 1,

        Other = 2
    }
}
