/*
 * TS10 = 6, so TS20 and TS30 follow as 7 and 8; no member has 3 to 5.
 */
namespace SpreaderToolbox.Services.Telemetry
{
    public enum SpreaderDisc : byte
    {
        TS1,
        TS2,
        TS3,
        TS10 = 6,
        TS20,
        TS30
    }
}
