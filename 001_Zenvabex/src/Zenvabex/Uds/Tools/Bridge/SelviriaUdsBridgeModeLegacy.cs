using Zenvabex.API.Logging;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.Tools.Bridge;
using Zenvabex.Exceptions;
using Zenvabex.Exceptions.Uds;
using Zenvabex.Properties;
using Zenvabex.SAK;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenvabex.Uds.Tools.Bridge
{
    /// <summary>
    /// Legacy bridge mode: talks to the gateway through a UDS connection created per call, using
    /// the "Selviria" seed-and-key calculation and the address set by ConnectAsync. ConnectAsync
    /// must run first, or both bridge calls report the bridge as not connected.
    /// </summary>
    public class SelviriaUdsBridgeModeLegacy : IUdsBridgeMode
    {
        /// <summary>
        /// Communication control parameters
        /// </summary>        
        private const byte BM_COMMUNICATION_TYPE = 0x01;
        /// <summary>
        /// Start and stop control types sent with CommunicationControl. Opening the bridge sends
        /// stop before start, so the gateway goes through a stop even when no bridge was running.
        /// </summary>
        private const byte BM_START_CONTROL_TYPE = 0x44;
        private const byte BM_STOP_CONTROL_TYPE = 0x45;

        /// <summary>
        /// TAG of the class
        /// </summary>
        private const string TAG = "SelviriaUdsBridgeModeLegacy";

        /// <summary>
        /// Variable to store the connection state of the bridge
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// Only its IsSubscribed flag is read, as a precondition check in ConnectAsync.
        /// </summary>
        private API.J1939.IJ1939NetworkManager j1939NetworkManagerService;

        /// <summary>
        /// Logger service. 
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// Interface to manage the seed and key calculation.
        /// </summary>
        private ISeedAndKeyManager seedAndKeyManager;

        /// <summary>
        /// Variable to store the config of the bridge;
        /// </summary>
        private UdsConfig udsBridgeConfig;

        /// <summary>
        /// UDS client
        /// </summary>
        private IUdsClient udsClient;

        /// <summary>
        /// Simple timeout for ECU boot up and regular J1939 Address Claiming
        /// </summary>
        private static readonly TimeSpan WAIT_FOR_ADDRESS_CLAIM_TIMEOUT = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="udsClient">UDS Client</param>
        /// <param name="j1939NetworkManager">The J1939 Network Manager.</param>
        /// <param name="logger">ILogger Interface</param>
        /// <param name="seedAndKeyManager">Instance that manager all the seed and key calculation. </param>
        public SelviriaUdsBridgeModeLegacy(IUdsClient udsClient,
                                    API.J1939.IJ1939NetworkManager j1939NetworkManager,
                                    ILogger logger,
                                    ISeedAndKeyManager seedAndKeyManager)
        {
            // Dependencies are stored as given, with no null checks; a null shows up later as a
            // NullReferenceException, which the bridge calls do not catch.
            this.seedAndKeyManager = seedAndKeyManager;
            this.logger = logger;
            this.j1939NetworkManagerService = j1939NetworkManager;
            this.udsClient = udsClient;
        }

        /// <summary>
        /// Closes the UDS bridge on the gateway.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task<BRIDGE_MODE> CloseBridgeAsync()
        {
            // Checked before any connection is made, and outside the try block, so this exception
            // reaches the caller instead of being turned into BRIDGE_MODE.FAILURE.
            if (!this.isConnected)
            {
                throw new ZenvabexNotInitializedException(Resource.ErrorBridgeNotConnected, nameof(Resource.ErrorBridgeNotConnected), new List<object>());
            }

            // Stays ERROR unless every step in the sequence succeeds.
            BRIDGE_MODE bridgeMode = BRIDGE_MODE.FAILURE;

            try
            {
                // Create uds connection to the gateway only.
                IUdsConnection udsConnection = this.udsClient.CreateConnection(this.seedAndKeyManager.GetSeedAndKeyCalculation("Selviria"), this.udsBridgeConfig);
 
                this.logger.Info(TAG, "SERVICE: DiagnosticSessionControl ExtendedSession", LoggerType.IN_FILE);
                // The session must be raised before SecurityAccess, and SecurityAccess must
                // succeed before CommunicationControl; a negative reply at any step throws and
                // skips the rest.
                await udsConnection.SvcDiagnosticSessionControlAsync(UDS_SESSION.EXTENDED);

                this.logger.Info(TAG, "SERVICE: SecurityAccess Extended Session", LoggerType.IN_FILE);
                // Level 0x01 with autoCalcSeedkey lets the connection request the seed and send
                // the key computed by the calculation passed to CreateConnection.
                await udsConnection.SvcSecurityAccessAsync(0x01);

                this.logger.Info(TAG, "SERVICE: CommunicationControl Stop Bridge Control Type 0x45 Communication Type 0x01", LoggerType.IN_FILE);
                await udsConnection.SvcCommunicationControlAsync(BM_STOP_CONTROL_TYPE, BM_COMMUNICATION_TYPE);

                this.logger.Info(TAG, "BRIDGE MODE DISABLED", LoggerType.IN_FILE);
                // isConnected is left true after closing; only Disconnect clears it.
                bridgeMode = BRIDGE_MODE.DISABLED;
            }
            catch (ZenvabexUdsClientNrcException nrcEx)
            {
                // A negative reply is caught here first; the message text comes from the resource
                // picked by CheckNrc in the request-based client.
                this.logger.Error(TAG, "SERVICE: Negative Response " + nrcEx.Message, LoggerType.IN_FILE);
                bridgeMode = BRIDGE_MODE.FAILURE;
            }
            catch (ZenvabexException ex)
            {
                // Any other library exception also becomes ERROR. Exceptions outside
                // ZenvabexException are not caught and propagate to the caller.
                this.logger.Error(TAG, "SERVICE: " + ex.Message, LoggerType.IN_FILE);
                bridgeMode = BRIDGE_MODE.FAILURE;
            }

            return bridgeMode;
        }

        /// <summary>
        /// Connect to the ECU(Virtual Module) and return the information about the interface.
        /// </summary>
        /// <param name="ecuAddress">ECU address to connect to. Default Vci Configurator Address 0xFE</param>
        /// <param name="ecuType">ECU type. Not used by the legacy bridge mode.</param>
        /// <returns>Task.</returns>
        public async Task<bool> ConnectAsync(byte ecuAddress = 0xFE, string ecuType = "")
        {
            // The config is replaced before the subscription check, so a failed connect still
            // changes the destination used by the next bridge call.
            this.udsBridgeConfig = new UdsConfig() { Dest = ecuAddress };

            if (!this.j1939NetworkManagerService.IsSubscribed)
            {
                // Throwing here leaves isConnected unchanged, so an earlier successful connect
                // still counts.
                throw new Exceptions.J1939.RalroRexException(Resource.ErrorJ1939NotSubscribed, nameof(Resource.ErrorJ1939NotSubscribed));
            }

            this.isConnected = true;

            // Completes synchronously; nothing is sent to the ECU while connecting.
            return await Task.FromResult(true).ConfigureAwait(false);
        }

        /// <summary>        
        /// Marks the bridge as disconnected. 
        /// </summary>
        public void Disconnect()
        {
            // The hash code tells instances apart in the log, as the factory keeps one long-lived
            // instance per mode.
            this.logger.Debug(TAG, $"CleanUp() {this.GetHashCode()}", LoggerType.IN_FILE);

            // Only clears the flag; there is no per-instance connection to release, since each
            // bridge call creates its own.
            this.isConnected = false;
        }

        /// <summary>
        /// Opens the UDS bridge on the gateway.
        /// </summary>    
        /// <returns>
        /// BRIDGE_MODE.FAILURE = if an error occurred during the operating.        
        /// </returns>
        /// <param name="ecuRebootDelay">Not used by the legacy bridge mode.</param>
        public async Task<BRIDGE_MODE> OpenBridgeAsync(TimeSpan? ecuRebootDelay = null)
        {
            // Unlike CloseBridgeAsync, the connection is created before the connected check, and
            // the check sits inside the try, so a missing ConnectAsync yields ERROR instead of an
            // exception only when ZenvabexNotInitializedException derives from ZenvabexException.
            BRIDGE_MODE bridgeMode = BRIDGE_MODE.FAILURE;

            try
            {
                IUdsConnection udsConnection = this.udsClient.CreateConnection(this.seedAndKeyManager.GetSeedAndKeyCalculation("Selviria"), this.udsBridgeConfig);

                if (!this.isConnected)
                {
                    throw new ZenvabexNotInitializedException(Resource.ErrorBridgeNotConnected, nameof(Resource.ErrorBridgeNotConnected), new List<object>());
                }

                this.logger.Info(TAG, "SERVICE: DiagnosticSessionControl ExtendedSession", LoggerType.IN_FILE);
                await udsConnection.SvcDiagnosticSessionControlAsync(UDS_SESSION.EXTENDED);

                this.logger.Info(TAG, "SERVICE: SecurityAccess Extended Session", LoggerType.IN_FILE);
                await udsConnection.SvcSecurityAccessAsync(0x01);

                this.logger.Info(TAG, "SERVICE: CommunicationControl Stop Bridge Control Type 0x45 Communication Type 0x01", LoggerType.IN_FILE);
                // Stop is sent first, then start, on the same unlocked connection; if the stop is
                // rejected, start is never sent.
                await udsConnection.SvcCommunicationControlAsync(BM_STOP_CONTROL_TYPE, BM_COMMUNICATION_TYPE);

                this.logger.Info(TAG, "SERVICE: CommunicationControl Start Bridge Control Type 0x44 Communication Type 0x01", LoggerType.IN_FILE);
                await udsConnection.SvcCommunicationControlAsync(BM_START_CONTROL_TYPE, BM_COMMUNICATION_TYPE);

                this.logger.Info(TAG, "BRIDGE MODE ENABLED", LoggerType.IN_FILE);
                bridgeMode = BRIDGE_MODE.ENABLED;
            }
            catch (ZenvabexUdsClientNrcException nrcEx)
            {
                this.logger.Error(TAG, "SERVICE: Negative Response " + nrcEx.Message, LoggerType.IN_FILE);
                bridgeMode = BRIDGE_MODE.FAILURE;
            }
            catch (ZenvabexException ex)
            {
                this.logger.Error(TAG, "SERVICE: " + ex.Message, LoggerType.IN_FILE);
                bridgeMode = BRIDGE_MODE.FAILURE;
            }

            return bridgeMode;
        }

    }
}
