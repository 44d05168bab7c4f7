/*
 * Contract for an asynchronous migration of imperial spread settings.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.DataMigrationInterfaces
{
    public interface IDataMigrationService
    {
        Task MigrateImperialSpreadSettings();
    }
}
