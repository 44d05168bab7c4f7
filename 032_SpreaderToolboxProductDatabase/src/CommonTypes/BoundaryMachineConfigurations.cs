/*
 * Lists three boundary machine configurations; being byte-backed, they take the values 0, 1 and 2.
 */
namespace SpreaderToolbox.ProductDatabase.CommonTypes
{
    public enum BoundaryMachineConfigurations : byte
    {
        ZATS,
        ZAV_HYDRO,
        ZAV_LIMITER
    }
}
