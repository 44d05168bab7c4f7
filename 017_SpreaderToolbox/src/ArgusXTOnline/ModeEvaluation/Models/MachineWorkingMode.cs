/*
 * Byte-backed working modes with explicit values; no member has 4 or 5.
 */
namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models
{
    public enum MachineWorkingMode : byte
    {
        SPREADING = 0,
        MONITORINGBREAK = 1,
        HEADLAND = 2, 

        NONE = 3, 
        UNKNOWN = 6, 
    }
}
