/*
 * Declares one parameterless call that attempts a legacy database migration and returns nothing.
 */
namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface ILegacySyncBridge
    {
        public void TryMigrateLegacyDatabase();
    }
}
