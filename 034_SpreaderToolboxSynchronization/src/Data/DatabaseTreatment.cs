/*
 * Tells Open what to do after migration: keep the instance, reopen the file, or skip it.
 */
namespace SpreaderToolbox.Synchronization.Data
{
    public enum DatabaseTreatment : byte
    {
        PROCEED,
        REOPEN,
        SKIP,
    }
}
