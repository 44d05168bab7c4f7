using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.Tools.Configurator;
using Zenvabex.SAK;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenvabex.Uds.Tools.Configurator
{
    /// <summary>
    /// Shared state for UDS configurators: the services used, the ECU list found by a scan, and the
    /// init flag that the public operations check lazily.
    /// </summary>
    public abstract class UdsConfiguratorBase
    {
        /// <summary>
        /// Log tag.
        /// </summary>
        protected const string TAG = "UDS_CONF";

        public UdsConfiguratorBase(IJ1939NetworkManager j1939NetworkManager, IUdsClient udsClient, ILogger logger, ISeedAndKeyManager seedAndKeyManager)
        {
            SeedAndKeyManager = seedAndKeyManager;
            // Fixed value, stamped into DID 0xF15A on every save; its setter is private, so
            // callers cannot change it.
            TesterSerialNumber = 20015998341411; // dummy
            UdsEcus = new List<UdsEcu>();
            UdsClient = udsClient;
            J1939NetworkManagerService = j1939NetworkManager;
            Logger = logger;
        }

        /// <summary>
        /// Status event for sending infos, progress and errors to the outside.
        /// </summary>
        public event EventHandler<UdsStatusNotificationEventArgs> StatusNotification;

        /// <summary>
        /// Tester serial number.
        /// </summary>
        public ulong TesterSerialNumber { get; private set; }

        /// <summary>
        /// Flag for initialization.
        /// </summary>
        protected bool IsInitialized { get; private set; }

        /// <summary>
        /// The J1939 lib to use.
        /// </summary>
        protected IJ1939NetworkManager J1939NetworkManagerService { get; private set; }

        /// <summary>
        /// The Zenvabex logger.
        /// </summary>
        protected ILogger Logger { get; private set; }
        protected ISeedAndKeyManager SeedAndKeyManager { get; private set; }

        /// <summary>
        /// The UDS library to use.
        /// </summary>
        protected IUdsClient UdsClient { get; private set; }

        /// <summary>
        /// The available UDS supporting ECUs.
        /// </summary>
        protected List<UdsEcu> UdsEcus { get; private set; }

        /// <summary>
        /// Only resets the flag, so the next operation calls Init again; the ECU list and the
        /// connections stay as they are.
        /// </summary>
        public virtual Task CleanUpAsync()
        {
            if (IsInitialized)
            {
                IsInitialized = false;
            }
            else
            {
                Logger.Debug(TAG, "Init flag is false, no clean up necessary.", LoggerType.UdsTool);
            }
            return Task.CompletedTask;
        }

        public List<UdsEcu> GetUdsEcus()
        {
            // Returns a copy, so callers cannot change the list that ConnectAsync rebuilds.
            return new List<UdsEcu>(UdsEcus);
        }

        protected virtual void ExtendInitHook()
        {
        }

        /// <summary>
        /// The hook runs before the flag is set, so if the hook throws, the next call runs Init
        /// again.
        /// </summary>
        protected void Init()
        {
            ExtendInitHook();
            IsInitialized = true;
        }
    }
}
