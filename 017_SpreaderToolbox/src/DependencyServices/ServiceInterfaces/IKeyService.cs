/*
 * Manages stored keys: it adds keys by type, lists material and configuration keys, syncs, deletes
 * by id and checks customer keys. The two dependency deletions take a public key string and target
 * data sheets and machine types respectively.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreaderToolbox.Models.Intern;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IKeyService
    {
        Task<bool> StoreNewKey(string key, string type);

        Task<IEnumerable<KeyObject>> GetMaterialKeys();

        Task<IEnumerable<KeyObject>> GetConfigurationKeys();

        /// <summary>
        /// Returns a list of strings from the sync; their content is set by the implementation.
        /// </summary>
        Task<List<string>> SyncKeys();

        Task SyncConfigKey();

        Task DeleteKeyById(string id);

        Task CheckCustomerKeys();

        Task DeleteDependenciesOfDataSheetKeys(string pubKey);

        Task DeleteDependenciesOfMachineTypeKeys(string pubKey);
    }
}
