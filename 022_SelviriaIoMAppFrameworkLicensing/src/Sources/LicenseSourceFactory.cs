/*
 * Builds the local and remote license sources from the licensing configuration section, read once
 * in the constructor.
 */
using Selviria.IoM.AppFramework.BlobStorage.FileSystem;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Json;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Licensing.Configuration;
using Selviria.IoM.AppFramework.Licensing.Server;

namespace Selviria.IoM.AppFramework.Licensing.Sources
{
    internal sealed class LicenseSourceFactory : ILicenseSourceFactory
    {
        private readonly IGatewayConnection gatewayConnection;
        private readonly IJsonFactory jsonFactory;
        private readonly ITimeSource timeSource;

        private readonly ILicensingConfigurationSection configuration;

        public LicenseSourceFactory(
            IGatewayConnection gatewayConnection,
            IJsonFactory jsonFactory,
            ITimeSource timeSource,
            IConfigurationCollection configurationCollection
        ) {
            this.gatewayConnection = gatewayConnection;
            this.jsonFactory = jsonFactory;
            this.timeSource = timeSource;
            this.configuration = configurationCollection.GetSection<ILicensingConfigurationSection>();
        }

        public ICachingLicenseSource CreateLocalSource() {
            // With local caching turned off, a source that never stores anything is used, so every
            // query goes to the remote source.
            if (!this.configuration.CacheLocally)
                return new NoCachingLicenseSource();

            // The cache is a multi-file blob storage rooted at the configured directory, with
            // entries living for the configured cache duration.
            return new CachingLicenseSource(
                    blobStorage: new MultiFileBlobStorage(
                        baseDirectory: new FileSystem().DirectoryInfo.FromDirectoryName(configuration.CacheStorageLocation)
                    ),
                    jsonFactory,
                    timeSource,
                    configuration.CacheDuration
                );
        }

        /// <summary>
        /// Each call returns a new remote source sharing the same gateway connection.
        /// </summary>
        public ILicenseSource CreateRemoteSource() {
            return new RemoteLicenseSource(this.gatewayConnection);
        }
    }
}
