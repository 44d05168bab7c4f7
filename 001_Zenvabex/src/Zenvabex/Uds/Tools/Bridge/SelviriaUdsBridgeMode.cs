/*
 * Switches a J1939 ECU in and out of a bridge mode using UDS requests. ConnectAsync either takes a
 * given ECU address or searches the bus for an ECU whose type contains the requested text, and
 * stores the target in udsBridgeConfig. OpenBridgeAsync needs that prior connect; it walks the ECU
 * through sessions and security access and then sends the start CommunicationControl.
 * CloseBridgeAsync broadcasts the stop request and then polls the bus until the same ECU answers
 * again in its application program part, or until its retries run out. Every UDS connection here
 * uses the "Selviria" seed-and-key calculation.
 */
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.DID;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.Tools.Bridge;
using Zenvabex.Exceptions;
using Zenvabex.Exceptions.J1939;
using Zenvabex.Exceptions.Uds;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.Properties;
using Zenvabex.SAK;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenvabex.Uds.Tools.Bridge
{
    /// <summary>
    /// SelviriaBridgeMode implements the selviria specific bridge mode
    /// </summary>
    /// <seealso cref="IUdsBridgeMode" />
    public class SelviriaUdsBridgeMode : IUdsBridgeMode
    {
        private const byte BM_COMMUNICATION_TYPE = 0x01;
        /// <summary>
        /// OpenBridgeAsync sends control type 0x44 to start the bridge and CloseBridgeAsync sends
        /// 0x45 to stop it; both use communication type 0x01.
        /// </summary>
        private const byte BM_START_CONTROL_TYPE = 0x44;
        private const byte BM_STOP_CONTROL_TYPE = 0x45;
        /// <summary>
        /// CloseBridgeAsync uses this as its only destination, so the stop request goes to every
        /// node instead of to the connected ECU.
        /// </summary>
        private const int BROADCAST_ADDRESS = 0xff;
        /// <summary>
        /// This is the default for ConnectAsync's ecuAddress; leaving it there makes ConnectAsync
        /// search the bus instead of taking the address as given.
        /// </summary>
        private const byte J1939_NULL_ADDRESS = 0xfe;
        private static readonly TimeSpan AC_TIMEOUT = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan SEARCH_AFTER_REBOOT_DELAY = TimeSpan.FromSeconds(3);
        /// <summary>
        /// The real wait is longer than the existing note says: one 3 s delay before the loop, plus
        /// 3 s after each of the 10 rounds, gives at least 33 s of delays before the timeout
        /// warning, plus the time the bus requests take.
        /// </summary>
        private const int SEARCH_AFTER_REBOOT_RETRY = 10; // (SEARCH_AFTER_REBOOT_DELAY * 10 = RebootTimout = 30Sec
        private const string TAG = "SelviriaUdsBridgeMode";
        /// <summary>
        /// ConnectAsync sets this, Disconnect clears it, and OpenBridgeAsync throws while it is
        /// false; no bus traffic depends on it.
        /// </summary>
        private bool isConnected;
        private IJ1939NetworkManager j1939NetworkManagerService;
        private ILogger logger;
        private ISeedAndKeyManager seedAndKeyManager;
        /// <summary>
        /// ConnectAsync replaces this on every call; it then serves as the template for every later
        /// connection and as the identity that WaitForRebootAsync compares bus clients against.
        /// </summary>
        private UdsBridgeConfig udsBridgeConfig;
        private IUdsClient udsClient;
        private IUdsRequestBasedClient udsRequestBasedClient;

        public SelviriaUdsBridgeMode(IUdsClient udsClient, IJ1939NetworkManager j1939NetworkManagerService, IUdsRequestBasedClient udsRequestBasedClient, ILogger logger, ISeedAndKeyManager seedAndKeyManager)
        {
            this.udsClient = udsClient;
            this.seedAndKeyManager = seedAndKeyManager;
            this.logger = logger;
            this.j1939NetworkManagerService = j1939NetworkManagerService;
            this.udsRequestBasedClient = udsRequestBasedClient;
        }

        /// <summary>
        /// Expects ConnectAsync to have run, since the broadcast config is copied from
        /// udsBridgeConfig; only its destination is changed to 0xFF.
        /// </summary>
        public async Task<BRIDGE_MODE> CloseBridgeAsync()
        {
            BRIDGE_MODE toReturn = BRIDGE_MODE.FAILURE;

            UdsConfig udsConfigBroadcast = new UdsConfig(udsBridgeConfig);
            udsConfigBroadcast.Dest = BROADCAST_ADDRESS;
            // The source is this tester's own claimed J1939 address, read at call time.
            byte sourceAddress = j1939NetworkManagerService.ClientInfo.Address;
            try
            {
                logger.Info(TAG, "SERVICE: CommunicationControl Stop Bridge Control Type 0x44 Communication Type 0x01", LoggerType.Uds);

                // The request is fired without waiting for a response, so DISABLED only means the
                // send did not throw, not that the ECU acknowledged it.
                await udsRequestBasedClient.FireAndForgetAsync(new CommunicationControl(sourceAddress, udsConfigBroadcast.Dest,
                    (UDS_PGN)0xDB00, udsConfigBroadcast.Prio, TimeSpan.Zero, TimeSpan.Zero, BM_STOP_CONTROL_TYPE, BM_COMMUNICATION_TYPE), true).ConfigureAwait(false);

                logger.Info(TAG, "BRIDGE MODE DISABLED", LoggerType.Uds);
                toReturn = BRIDGE_MODE.DISABLED;
            }
            catch (ZenvabexUdsClientNrcException exc)
            {
                logger.Error(TAG, "SERVICE: Negative Response " + exc.Message, LoggerType.Uds);
                toReturn = BRIDGE_MODE.FAILURE;
            }
            catch (ZenvabexException exc)
            {
                logger.Error(TAG, "SERVICE: " + exc.Message, LoggerType.Uds);
                toReturn = BRIDGE_MODE.FAILURE;
            }
            // Runs on success and on failure alike, and its outcome does not change the returned
            // value; a close that timed out waiting for the reboot still returns DISABLED.
            await WaitForRebootAsync().ConfigureAwait(false);

            return toReturn;
        }

        /// <summary>
        /// ecuType is matched with Contains, so the empty default matches any ECU type, and the
        /// first bus client that answers the probe is taken.
        /// </summary>
        public async Task<bool> ConnectAsync(byte ecuAddress = J1939_NULL_ADDRESS, string ecuType = "")
        {
            logger.Info("Connecting bridge", LoggerType.Uds);
            bool connectionEstablished = false;

            // The config is replaced before the subscription check, so a call that throws still
            // discards the previous target.
            udsBridgeConfig = new UdsBridgeConfig() { Dest = ecuAddress };

            if (!j1939NetworkManagerService.IsSubscribed)
                throw new RalroRexException(Resource.ErrorJ1939NotSubscribed, "ErrorJ1939NotSubscribed");

            // With an explicit address nothing is sent on the bus, and Name is not set on this
            // path, so WaitForRebootAsync later falls back to matching by address.
            if (ecuAddress != J1939_NULL_ADDRESS)
            {
                isConnected = true;
                connectionEstablished = true;
            }
            else
            {
                logger.Info("Searching ECU type for bridge connection.", LoggerType.Uds);
                // An address-claim request is sent first so that BusClients reflects the nodes
                // currently on the bus before they are probed one by one.
                await j1939NetworkManagerService.SendRequestForAddressClaimAsync(false).ConfigureAwait(false);

                // This one config object is reused and its Dest is overwritten for each client
                // before each connection is created.
                UdsConfig tmpUdsConfig = new UdsConfig(udsBridgeConfig);
                foreach (J1939ClientInfo j1939client in j1939NetworkManagerService.BusClients)
                {
                    // The tester skips its own address so that it does not probe itself.
                    if (j1939client.Address != j1939NetworkManagerService.ClientInfo.Address)
                    {
                        tmpUdsConfig.Dest = j1939client.Address;
                        IUdsConnection udsConnection = udsClient.CreateConnection(
                                seedAndKeyManager.GetSeedAndKeyCalculation("Selviria"), tmpUdsConfig);

                        // A null result means the client failed the probe with a Zenvabex error,
                        // and the search moves on; other exception types leave ConnectAsync.
                        Tuple<byte, DidF100> ecuInfoResult = await ReadEcuInfoAsync(udsConnection).ConfigureAwait(false);

                        if (ecuInfoResult != null)
                        {
                            DidF100 ecuInfo = ecuInfoResult.Item2;
                            byte address = ecuInfoResult.Item1;

                            logger.Info(TAG, ecuInfoResult.Item2.EcuType, LoggerType.Uds);
                            if (ecuInfo.EcuType.Contains(ecuType))
                            {
                                logger.Info(TAG, "Found matching ecu: " + ecuInfo.EcuType, LoggerType.Uds);
                                // Dest comes from the address that the probed connection reports.
                                // The client's J1939 name is also stored, so WaitForRebootAsync
                                // can find the same ECU again even if its address changes.
                                udsBridgeConfig.Dest = address;
                                udsBridgeConfig.Name = new J1939Name(j1939client.Name);
                                isConnected = true;
                                connectionEstablished = true;
                                break;
                            }
                        }
                    }
                }
            }
            return connectionEstablished;
        }

        /// <summary>
        /// Only the flag is cleared; udsBridgeConfig stays, and a later OpenBridgeAsync needs a new
        /// ConnectAsync first.
        /// </summary>
        public void Disconnect()
        {
            logger.Debug(TAG, "CleanUp() " + this.GetHashCode(), LoggerType.Uds);
            isConnected = false;
        }

        /// <summary>
        /// Order is: check the program part, extended session, read bootloader versions,
        /// programming session, security access level 0x11, then start the bridge. Any Zenvabex
        /// failure yields NotConnected, but the delay below still runs.
        /// </summary>
        public async Task<BRIDGE_MODE> OpenBridgeAsync(TimeSpan? ecuRebootDelay = null)
        {
            if (!isConnected)
                throw new ZenvabexNotInitializedException(Resource.ErrorBridgeNotConnected, "ErrorBridgeNotConnected", new List<object>(0));

            BRIDGE_MODE toReturn = BRIDGE_MODE.FAILURE;
            try
            {
                // The connection targets whatever ConnectAsync stored, found by search or given
                // directly.
                IUdsConnection udsConnection = udsClient.CreateConnection(seedAndKeyManager.GetSeedAndKeyCalculation("Selviria"), udsBridgeConfig);

                logger.Info(TAG, "SERVICE: Read active Program Part ID (0xF1B0)", LoggerType.Uds);
                DidF1B0 programPartId = await udsConnection.SvcReadDataByIdentifierAsync<DidF1B0>(DidF1B0.DATA_IDENTIFIER, "DidF1B0").ConfigureAwait(false);
                // A part ID other than 0x01 is only logged, and the sequence continues.
                if (programPartId.ActiveProgramPartId != 0x01)
                {
                    logger.Warn(TAG, $"Active program part ID is {programPartId}, but APPLICATION was expected.", LoggerType.Uds);
                }

                logger.Info(TAG, "SERVICE: DiagnosticSessionControl ExtendedSession", LoggerType.Uds);
                await udsConnection.SvcDiagnosticSessionControlAsync(UDS_SESSION.EXTENDED);

                logger.Info(TAG, "SERVICE: Read Data By Identifier (0xF180)", LoggerType.Uds);
                DidF180 bootloaderversion = await udsConnection.SvcReadDataByIdentifierAsync<DidF180>(DidF180.DATA_IDENTIFIER, 0xF180.ToString());
                // Expects at least two modules: index 1 is logged as flashbootloader and index 0
                // as bootmanager. A shorter list throws an exception outside the caught Zenvabex
                // types.
                logger.Info(TAG, "flashbootloader: " + bootloaderversion.Modules[1].SwVersion, LoggerType.Uds);
                logger.Info(TAG, "bootmanager: " + bootloaderversion.Modules[0].SwVersion, LoggerType.Uds);

                logger.Info(TAG, "SERVICE: DiagnosticSessionControl Programming Session", LoggerType.Uds);
                await udsConnection.SvcDiagnosticSessionControlAsync(UDS_SESSION.PROGRAMMING);
                logger.Info(TAG, "SERVICE: SecurityAccess Programming Session", LoggerType.Uds);
                await udsConnection.SvcSecurityAccessAsync(0x11, true);

                logger.Info(TAG, "SERVICE: CommunicationControl Start Bridge Control Type 0x44 Communication Type 0x01", LoggerType.Uds);
#pragma warning disable 0618
                await udsConnection.SvcCommunicationControlAsync(BM_START_CONTROL_TYPE, BM_COMMUNICATION_TYPE);
#pragma warning restore 0618

                logger.Info(TAG, "BRIDGE MODE ENABLED", LoggerType.Uds);
                toReturn = BRIDGE_MODE.ENABLED;
            }
            catch (ZenvabexUdsClientNrcException exc)
            {
                logger.Error(TAG, "SERVICE: Negative Response " + exc.Message, LoggerType.Uds);
                toReturn = BRIDGE_MODE.FAILURE;
            }
            catch (ZenvabexException exc)
            {
                logger.Error(TAG, "SERVICE: " + exc.Message, LoggerType.Uds);
                toReturn = BRIDGE_MODE.FAILURE;
            }
            // A null delay becomes 6 s. Passing TimeSpan.Zero removes the wait, so the caller gets
            // control while the ECU may still be switching.
            if (ecuRebootDelay == null) ecuRebootDelay = TimeSpan.FromSeconds(6);
            //there is no response for an SvcCommunicationControl message
            await Task.Delay(ecuRebootDelay.Value).ConfigureAwait(true);
#pragma warning restore 0618
            return toReturn;
        }


        /// <summary>
        /// Returns null on any Zenvabex error, so the search simply moves on to the next bus
        /// client.
        /// </summary>
        private async Task<Tuple<byte, DidF100>> ReadEcuInfoAsync(IUdsConnection udsConnection)
        {
            // The ECU is probed with two TesterPresent requests, then put into the default
            // session, and then its identification DID 0xF100 is read; the first failure ends the
            // probe.
            try
            {
                logger.Info(TAG, "SERVICE Tester Present to 0x" + udsConnection.GetUdsConfig().Dest.ToString("X2"), LoggerType.Uds);
                await udsConnection.SvcTesterPresentAsync();

                logger.Info(TAG, "SERVICE Tester Present to 0x" + udsConnection.GetUdsConfig().Dest.ToString("X2"), LoggerType.Uds);
                await udsConnection.SvcTesterPresentAsync();

                logger.Info(TAG, "SERVICE TO 0x" + udsConnection.GetUdsConfig().Dest.ToString("X2") +
                    " : DiagnosticSessionControl DEFAULT session", LoggerType.Uds);
                await udsConnection.SvcDiagnosticSessionControlAsync(UDS_SESSION.DEFAULT);

                logger.Info(TAG, "SERVICE TO 0x" + udsConnection.GetUdsConfig().Dest.ToString("X2") +
                    " : ReadDataByIdentifier 0xF100", LoggerType.Uds);
                DidF100 ecuInfo = await udsConnection.SvcReadDataByIdentifierAsync<DidF100>(DidF100.DATA_IDENTIFIER, 0xF100.ToString());

                logger.Info(TAG, "ReadDataByIdentifier 0xF100 response from 0x" + udsConnection.GetUdsConfig().Dest.ToString("X2") +
                    " : " + Environment.NewLine + ecuInfo.ToString(), LoggerType.Uds);

                // The address is read back from the connection's own config, so it names the node
                // that actually answered.
                return new Tuple<byte, DidF100>(udsConnection.GetUdsConfig().Dest, ecuInfo);
            }
            catch (ZenvabexException exc)
            {
                logger.Error(TAG, "SERVICE: " + exc.Message, LoggerType.Uds);
            }
            return null;
        }

        /// <summary>
        /// Unlike ConnectAsync, no address-claim request is sent here. Each round uses the
        /// BusClients list as the manager holds it at that moment, and the tester's own address is
        /// not skipped.
        /// </summary>
        private async Task WaitForRebootAsync()
        {
            logger.Info("Waiting for reboot!", LoggerType.Uds);
            await Task.Delay(SEARCH_AFTER_REBOOT_DELAY).ConfigureAwait(false);
            for (int i = 0; i < SEARCH_AFTER_REBOOT_RETRY; i++)
            {
                logger.Info($"Try to detect ECU Reboot! Retry {i} of {SEARCH_AFTER_REBOOT_RETRY}.", LoggerType.Uds);
                UdsConfig tmpUdsConfig = new UdsConfig(udsBridgeConfig);

                foreach (J1939ClientInfo j1939client in j1939NetworkManagerService.BusClients)
                {
                    tmpUdsConfig.Dest = j1939client.Address;
                    try
                    {
                        IUdsConnection udsConnection = udsClient.CreateConnection(seedAndKeyManager.GetSeedAndKeyCalculation("Selviria"), tmpUdsConfig);
                        //try ping
                        await udsConnection.SvcTesterPresentAsync().ConfigureAwait(false);
                        // The bridged ECU is recognised by its J1939 name when ConnectAsync stored
                        // one, and otherwise by its address. Every other client only receives the
                        // ping.
                        if ((udsBridgeConfig.Name != null && udsBridgeConfig.Name == j1939client.Name)
                            || (udsBridgeConfig.Name == null && udsBridgeConfig.Dest == j1939client.Address))
                        {
                            //checking app part
                            DidF1B0 programPartId = await udsConnection.SvcReadDataByIdentifierAsync<DidF1B0>(DidF1B0.DATA_IDENTIFIER, DidF1B0.DATA_IDENTIFIER.ToString()).ConfigureAwait(false);
                            // Polling stops only once the ECU reports part 0x01. Any other value
                            // triggers a reset attempt, and polling continues in the next round.
                            if (programPartId.ActiveProgramPartId == 0x01)
                            {
                                // ecu is in application. we're done
                                return;
                            }
                            else
                            {
                                logger.Warn(TAG, $"ECU is not in the program part APPLICATION (actual program part ID: {programPartId}). Trying to reset...");
                                try
                                {
                                    await udsConnection.SvcECUResetAsync(true).ConfigureAwait(false);
                                }
                                catch (ZenvabexException e)
                                {
                                    logger.Warn($"ECU reset failed! {e.Message}");
                                }
                            }
                        }
                    }
                    catch (ZenvabexException) { }
                }
                //we can't be certain that the ecu is responding yet
                logger.Info($"Waiting {SEARCH_AFTER_REBOOT_DELAY.TotalMilliseconds} ms.", LoggerType.Uds);
                await Task.Delay(SEARCH_AFTER_REBOOT_DELAY).ConfigureAwait(false);
            }
            logger.Warn(TAG, "ECU reboot timeout detected.");
        }
    }
}
