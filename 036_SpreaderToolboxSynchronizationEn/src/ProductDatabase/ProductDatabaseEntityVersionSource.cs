/*
 * Answers the version of a diary in the machine's product database by looking it up in the shared
 * diary index.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase
{
    public sealed class ProductDatabaseEntityVersionSource
        : IEntityVersionSource
    {
        private readonly IDiaryIndex index;
        private readonly ILogger logger;

        public ProductDatabaseEntityVersionSource(IDiaryIndex index, ILoggerFactory logger)
        {
            this.index = index;
            this.logger = logger.CreateLogger("Sync");
        }

        public async Task<EntityVersion> Determine(
            EntityId id, CancellationToken cancellationToken = default
        )
        {
            // The empty id is answered without loading the index.
            if (id == EntityId.None)
            {
                return EntityVersion.MISSING;
            }

            logger.LogTrace("Resolving version of diary {id} in the product database…", id);

            // Loads the index only if it is still UNLOADED. A failed earlier load is reused as it
            // is.
            await index.EnsureLoaded(cancellationToken).ConfigureAwait(false);

            try
            {
                var info = index.InfoFor((string)id);
                logger.LogTrace("Version of diary {id} in the product database is {version}", id, info.Version);
                // For a diary not in the index, InfoFor gives a fallback version: MISSING once
                // loaded, UNKNOWN if loading failed.
                return info.Version;
            }
            catch (KeyNotFoundException)
            {
                logger.LogTrace("Diary {id} is not in the product database", id);
                return EntityVersion.MISSING;
            }
        }
    }
}
