/*
 * Builds vendor-specific UDS configurators on demand and hands every one the same J1939 network
 * manager, UDS client, logger and seed-and-key manager that were captured at construction.
 */
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.Tools.Configurator;
using Zenvabex.SAK;

namespace Zenvabex.Uds.Tools.Configurator
{
    public class UdsConfiguratorFactory : IUdsConfiguratorFactory
    {
        /// <summary>
        /// These are held only to pass into new configurators, and none is checked for null here.
        /// </summary>
        private IJ1939NetworkManager j1939NetworkManager;
        private ILogger logger;
        private ISeedAndKeyManager seedAndKeyManager;

        private IUdsClient udsClient;

        public UdsConfiguratorFactory(IJ1939NetworkManager j1939NetworkManager, IUdsClient udsClient, ILogger logger, ISeedAndKeyManager seedAndKeyManager)
        {
            this.seedAndKeyManager = seedAndKeyManager;
            this.j1939NetworkManager = j1939NetworkManager;
            this.udsClient = udsClient;
            this.logger = logger;
        }

        /// <summary>
        /// Creates a diagnostic configurator of the given type.
        /// </summary>
        /// <param name="configuratorType">Type of the configurator to create.</param>
        /// <returns>Instance of the requested configurator or null in case of configurator is not avaiable.</returns>
        public IUdsConfigurator CreateConfigurator(UdsConfiguratorType configuratorType)
        {
            // Each call for Selviria or Jalnonix creates a new configurator. Configurators from
            // separate calls therefore keep separate initialization flags and ECU lists, but they
            // share the injected services.
            switch (configuratorType)
            {
                case UdsConfiguratorType.Selviria:
                    {
                        return new UdsConfiguratorSelviria(j1939NetworkManager, udsClient, logger, seedAndKeyManager);
                    }
                case UdsConfiguratorType.Jalnonix:
                    {
                        return new UdsConfiguratorJalnonix(j1939NetworkManager, udsClient, logger, seedAndKeyManager);
                    }
                // Any other enum value returns null instead of throwing, so callers must check the
                // result before using it.
                default:
                    {
                        return null;
                    }
            }
        }
    }
}
