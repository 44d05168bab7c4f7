using System;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using LiteDB;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Services.Database
{
    public sealed class LegacySyncBridge : ILegacySyncBridge
    {
        /// <summary>
        /// Name of the old single database; LegacyMigration accepts only this identifier.
        /// </summary>
        public static readonly Identifiable LEGACY_DATABASE_IDENTIFIER = new Identifiable("spreaderdb");

        private readonly IDatabaseRegistry registry;
        private readonly IContentGroupInfoServiceSynchronous groupInfoService;
        private readonly ILoggerFactory _loggerFactory;

        public LegacySyncBridge(IDatabaseRegistry registry, IContentGroupInfoServiceSynchronous groupInfoService, ILoggerFactory loggerFactory)
        {
            this.registry = registry;
            this.groupInfoService = groupInfoService;
            _loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Runs the legacy migration once if the old database exists; afterwards the file is gone,
        /// so later calls do nothing.
        /// </summary>
        public void TryMigrateLegacyDatabase()
        {
            IDatabaseConfiguration configuration = DbConnection.CreateConfiguration(Environment.SpecialFolder.LocalApplicationData);
            var migration = new LegacyMigration(registry, groupInfoService);
            // A separate registry over the app-data folder carries only the legacy migration,
            // which runs when it opens the old file and writes into the main registry.
            var tempRegistry = new DatabaseRegistry(configuration, migration, _loggerFactory);

            if (tempRegistry.Exists(LEGACY_DATABASE_IDENTIFIER)) {
                // in order to trigger the connection, we need to actually open the temp registry or call exists.
                // but in the second call the Database file would not exist anymore, since the migration
                // moved it to the actual place
                tempRegistry.GetOrOpen(LEGACY_DATABASE_IDENTIFIER);
            }
        }
    }
}
