/*
 * Holds schema version constants; INITIAL, zero, is the starting version.
 */
namespace SpreaderToolbox.Synchronization.Data
{
    public static class SchemaVersion
    {
        public const int INITIAL = 0;
    }
}
