/*
 * Reads and writes configuration parameters on ECUs over UDS, using the fixed "Jalnonix"
 * seed-and-key calculation. ConnectAsync pings a fixed configurator destination and records a
 * single ECU entry. ReadParametersAsync and WriteParametersAsync each open a configuration session
 * first: the extended session and security access level 1, and for writing also a vendor-specific
 * write session. They then handle each parameter's DID one at a time and collect a result per
 * parameter. A failure on a single parameter becomes a CONFIG_ERROR result, unless
 * throwExceptionByError is set, in which case it becomes a ZenvabexUdsConfiguratorException that
 * reaches the caller.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.SAK;
using Zenvabex.API.Uds.Tools.Configurator;
using System;
using System.Collections.Generic;
using Zenvabex.API.J1939;
using Zenvabex.API.Uds;
using Zenvabex.Exceptions.J1939;
using Zenvabex.Exceptions.Uds.Tool;
using Zenvabex.Exceptions.Uds;
using System.Threading.Tasks;
using Zenvabex.API.Logging;
using Zenvabex.Properties;

namespace Zenvabex.Uds.Tools.Configurator
{
    /// <summary>
    /// UDS Configurator specialized to parameterize JALNONIX Ecus.
    /// </summary>
    /// <seealso cref="UdsConfiguratorBase" />
    /// <seealso cref="IUdsConfigurator" />
    public class UdsConfiguratorJalnonix : UdsConfiguratorBase, IUdsConfigurator
    {
        /// <summary>
        /// The shown code assigns this only in ExtendInitHook, the override of the base class's
        /// hook, to destination 0x21 and priority 3.
        /// </summary>
        private UdsConfig configuratorUdsConfig;
        private SeedAndKey seedAndKeyCalc;
        public UdsConfiguratorJalnonix(IJ1939NetworkManager j1939NetworkManager, IUdsClient udsClient, ILogger logger, ISeedAndKeyManager seedAndKeyManager) : base(j1939NetworkManager, udsClient, logger, seedAndKeyManager)
        {
            // The seed-and-key calculation is fixed here to the "Jalnonix" entry for every
            // connection this instance creates.
            seedAndKeyCalc = SeedAndKeyManager.GetSeedAndKeyCalculation("Jalnonix");
        }

        /// <summary>
        /// This constant reports the configurator kind; it does not depend on instance state.
        /// </summary>
        public UdsConfiguratorType UdsConfiguratorType => UdsConfiguratorType.Jalnonix;
        /// <summary>
        /// There is no try/catch here, so a TesterPresent failure goes to the caller after UdsEcus
        /// has already been cleared.
        /// </summary>
        public async Task<UdsConnectionResult> ConnectAsync(byte configJ1939Address, List<byte> noAcAddresses, string vendor = "Selviria", byte prio = 6)
        {
            if (!J1939NetworkManagerService.IsSubscribed)
                throw new RalroRexException(Resource.ErrorJ1939NotSubscribed, "ErrorJ1939NotSubscribed");

            UdsEcus.Clear();
            if (!IsInitialized) Init();

            IUdsConnection connection = UdsClient.CreateConnection(seedAndKeyCalc, configuratorUdsConfig);
            Logger.Debug(TAG, "SERVICE: TesterPresent", LoggerType.Uds);
            await connection.SvcTesterPresentAsync().ConfigureAwait(false);
            // A fixed entry for address 0x21 is added whenever the ping succeeds, before the
            // tester address is checked. A mismatch result therefore still leaves that entry in
            // UdsEcus.
            UdsEcus.Add(new UdsEcu(0x21, string.Empty, "ECU_14-0"));
            // The result reflects whether the address the caller expected for the tester equals
            // the one the network manager actually claimed.
            if (configJ1939Address != J1939NetworkManagerService.ClientInfo.Address)
                return UdsConnectionResult.TESTER_ADDRESS_CLAIMED_BY_ANOTHER_ECU;
            return UdsConnectionResult.CONNECTION_ESTABLISHED;
        }
        public async Task<List<ReadWriteParameterResult>> ReadParametersAsync(List<ConfigurationParameter> parameters, UdsConfig destinationConfig, bool throwExceptionByError = false)
        {
            List<ReadWriteParameterResult> readConfigParaList = new List<ReadWriteParameterResult>();
            if (!J1939NetworkManagerService.IsSubscribed)
                throw new RalroRexException(Resource.ErrorJ1939NotSubscribed, "ErrorJ1939NotSubscribed");

            if (!IsInitialized) Init();

            try
            {
                // The connection is built from configuratorUdsConfig, so reads go to that config's
                // destination.
                IUdsConnection udsConnection = UdsClient.CreateConnection(seedAndKeyCalc, configuratorUdsConfig);
                Logger.Info(TAG, "Init Read Config", LoggerType.Uds);
                await InitReadConfigAsync(UdsClient, udsConnection).ConfigureAwait(false);
                foreach (ConfigurationParameter para in parameters)
                {
                    Logger.Info(TAG, "Read Parameter: " + para.GetUid() + " 0x" + para.GetDID().ToString("X4"), LoggerType.Uds);
                    ConfigurationParameter readPara = null;
                    try
                    {
                        // The inner catch takes every exception type, including a negative
                        // response, so one failing DID does not stop the loop over the remaining
                        // parameters.
                        readPara = await udsConnection.SvcReadDataByIdentifierAsync<ConfigurationParameter>(para.GetDID(), para.GetUid()).ConfigureAwait(false);
                        readConfigParaList.Add(new ReadWriteParameterResult(readPara, CONFIG_RESULT.OK));
                    }
                    catch (Exception exc)
                    {
                        Logger.Error(TAG, exc + "", LoggerType.Uds);
                        // The result for a failed read holds the requested parameter, not a value
                        // read back from the ECU.
                        readPara = para;
                        if (throwExceptionByError)
                        {
                            throw new ZenvabexUdsConfiguratorException(string.Format(Resource.ErrorDuringParameterReading, para.Uid),
                               "ErrorDuringParameterReading",
                               exc, new List<object>() { para.Uid });
                        }
                        else readConfigParaList.Add(new ReadWriteParameterResult(readPara, CONFIG_RESULT.CONFIG_ERROR, exc));
                    }
                }
            }
            catch (ZenvabexUdsClientNrcException exc)
            {
                Logger.Error(TAG, "SERVICE: Negative Response " + exc + "", LoggerType.Uds);
            }
            catch (ZenvabexUdsConfiguratorException)
            {
                // Rethrowing here stops the general catch below from swallowing the per-parameter
                // exception that throwExceptionByError asks for.
                throw;
            }
            catch (Exception exc)
            {
                Logger.Error(TAG, "SERVICE: " + exc + "", LoggerType.Uds);
            }
            return readConfigParaList;
        }


        public void SetSeedAndKeyCalculation(string vendor)
        {
            return;
        }

        public async Task<List<ReadWriteParameterResult>> WriteParametersAsync(List<ConfigurationParameter> parameters, UdsConfig destinationConfig, bool throwExceptionByError = false)
        {
            List<ReadWriteParameterResult> writeConfigParaList = new List<ReadWriteParameterResult>();
            if (!IsInitialized) Init();

            try
            {
                // Only the destination comes from destinationConfig; priority and the other
                // settings come from configuratorUdsConfig. With Dest 0x30, for example, the write
                // goes to 0x30 at priority 3.
                UdsConfig cfg = new UdsConfig(configuratorUdsConfig);
                cfg.Dest = destinationConfig.Dest;
                IUdsConnection udsConnection = UdsClient.CreateConnection(seedAndKeyCalc, cfg);
                Logger.Info(TAG, "Init Config", LoggerType.Uds);
                await InitWriteConfigAsync(UdsClient, udsConnection).ConfigureAwait(false);
                foreach (ConfigurationParameter para in parameters)
                {
                    Logger.Info(TAG, "Write " + para.GetUid() + " 0x" + para.GetDID().ToString("X4") + "/" + para.GetDID().ToString(), LoggerType.Uds);
                    // An empty parameter is logged and gets no result entry. With three inputs of
                    // which one is empty, the list holds at most two entries.
                    if (para.Values.Count == 0)
                    {
                        Logger.Error(TAG, "0x" + para.GetDID().ToString("X4") + " has no value to write.", LoggerType.Uds);
                    }else
                    {
                        try
                        {
                            await udsConnection.SvcWriteDataByIdentifierAsync(para);
                            writeConfigParaList.Add(new ReadWriteParameterResult(para, CONFIG_RESULT.OK));
                        }
                        catch (Exception exc)
                        {
                            Logger.Error(TAG, exc + "", LoggerType.Uds);
                            if (throwExceptionByError)
                            {
                                throw new ZenvabexUdsConfiguratorException(string.Format(Resource.ErrorDuringParameterReading, para.Uid),
                                   "ErrorDuringParameterReading",
                                   exc, new List<object>() { para.Uid });
                            }
                            else writeConfigParaList.Add(new ReadWriteParameterResult(para, CONFIG_RESULT.CONFIG_ERROR, exc));
                        }
                    }

                }
            }
            catch (ZenvabexUdsClientNrcException exc)
            {
                Logger.Error(TAG, "SERVICE: Negative Response " + exc + "", LoggerType.Uds);
            }
            catch (ZenvabexUdsConfiguratorException)
            {
                throw;
            }
            catch (Exception exc)
            {
                Logger.Error(TAG, "SERVICE: " + exc + "", LoggerType.Uds);
            }
            return writeConfigParaList;
        }

        protected override void ExtendInitHook()
        {
            configuratorUdsConfig = new UdsConfig()
            {
                Dest = 0x21,
                Prio = 0x03
            };
        }

        private async Task InitReadConfigAsync(IUdsClient udsClient, IUdsConnection udsConnection)
        {
            Logger.Info(TAG, "SERVICE: DiagnosticSessionControl ExtendedSession", LoggerType.Uds);
            await udsConnection.SvcDiagnosticSessionControlAsync(UDS_SESSION.EXTENDED).ConfigureAwait(false);
            // Tester-present traffic runs on the client only while security access is being
            // performed, and stops once it completes.
            udsClient.StartTesterPresent();
            Logger.Info(TAG, "SERVICE: SecurityAccess ConfigurationSession", LoggerType.Uds);
            await udsConnection.SvcSecurityAccessAsync(1).ConfigureAwait(false);
            udsClient.StopTesterPresent();
        }
        private async Task InitWriteConfigAsync(IUdsClient udsClient, IUdsConnection udsConnection)
        {
            // Security access is granted in the extended session before switching to the write
            // session, so this order has to stay as it is.
            await InitReadConfigAsync(udsClient, udsConnection).ConfigureAwait(false);
            Logger.Info(TAG, "SERVICE: DiagnosticSessionControl JalnonixWriteSession 0x05", LoggerType.Uds);
            await udsConnection.SvcDiagnosticSessionControlAsync(UDS_SESSION.JALNONIX_WRITE).ConfigureAwait(false);
        }
    }
}
