/*
 * Collects every machine profile stored locally by scanning all identifiers known to the database
 * registry and keeping those that ContentGroup.IsMachineProfile accepts. For each match it opens
 * the collection, or reuses an already open one, and reads every record. The results are appended
 * into one flat list. Collections are read one after another rather than in parallel, and if no
 * identifier matches, the result is an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using LiteDB;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization {
    public sealed class MachineProfileReadOnlyRepository : IReadOnlyRepository<MachineProfile> {
        private readonly IDatabaseRegistry databaseRegistry;

        public MachineProfileReadOnlyRepository(IDatabaseRegistry databaseRegistry) => this.databaseRegistry = databaseRegistry;

        public async Task<IReadOnlyList<MachineProfile>> GetAll() {
            var allProfiles = new List<MachineProfile>();
            var machineProfileIds = databaseRegistry.GetAllIdentifiables().Where(ContentGroup.IsMachineProfile);

            foreach (var id in machineProfileIds) {
                var profiles = await databaseRegistry.GetOrOpenCollection<MachineProfile>(id).FindAllAsync()
                   .ConfigureAwait(false);
                allProfiles.AddRange(profiles);
            }

            return allProfiles;
        }
    }
}
