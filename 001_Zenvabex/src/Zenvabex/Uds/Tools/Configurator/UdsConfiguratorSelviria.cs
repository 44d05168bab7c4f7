/*
 * Finds UDS-capable ECUs on a J1939 bus and reads or writes configuration parameters on a single
 * ECU. ConnectAsync polls each known bus address except the tester's own, reads identification
 * DIDs 0xF100 and 0xF181, and refills the inherited UdsEcus list that GetUdsEcus copies out. Reads
 * and writes each open a connection using the calculation currently held in sakCalc. The
 * constructor, ConnectAsync and SetSeedAndKeyCalculation all overwrite sakCalc, and the last one
 * called wins. A write pass unlocks the ECU first, stores a fingerprint and runs a save routine
 * afterwards, and then returns to the default session. Each public operation calls Init lazily.
 */
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.DID;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Tools.Configurator;
using Zenvabex.Exceptions;
using Zenvabex.Exceptions.J1939;
using Zenvabex.Exceptions.Uds;
using Zenvabex.Exceptions.Uds.Tool;
using Zenvabex.Exceptions.Uds.Transport;
using Zenvabex.Properties;
using Zenvabex.SAK;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenvabex.Uds.Tools.Configurator
{
    /// <summary>
    /// Selviria UDS tool for configuration of Selviria diagnostic parameters.
    /// <p>
    /// It: Detects all ecus on the bus. Contains methods for reading and writing parameters. 
    /// </summary>
    public class UdsConfiguratorSelviria : UdsConfiguratorBase, IUdsConfigurator
    {
        /// <summary>
        /// SAK calculator to use diring operations.
        /// </summary>
        private SeedAndKey sakCalc;

        /// <summary>
        /// Resolves the seed-and-key calculation for "Selviria" up front, so ReadParametersAsync and
        /// WriteParametersAsync have one even when ConnectAsync has not run.
        /// </summary>
        public UdsConfiguratorSelviria(IJ1939NetworkManager j1939NetworkManager, IUdsClient udsClient, ILogger logger, ISeedAndKeyManager seedAndKeyManager)
            : base(j1939NetworkManager, udsClient, logger, seedAndKeyManager)
        {
            this.sakCalc = SeedAndKeyManager.GetSeedAndKeyCalculation("Selviria");
        }

        /// <summary>
        /// Type of UDS configurator.
        /// </summary>
        public UdsConfiguratorType UdsConfiguratorType
        {
            get
            {
                return UdsConfiguratorType.Selviria;
            }
        }
        public async Task<UdsConnectionResult> ConnectAsync(byte configJ1939Address, List<byte> noAcAddresses, string vendor = "Selviria", byte prio = 6)
        {
            UdsConnectionResult connectionResult = UdsConnectionResult.CONNECTION_ESTABLISHED;
            // This check sits outside the try block, so a missing subscription surfaces as
            // RalroRexException. Every failure after it is rewrapped as
            // ZenvabexUdsConfiguratorException.
            if (!this.J1939NetworkManagerService.IsSubscribed)
            {
                throw new RalroRexException(Resource.ErrorJ1939NotSubscribed, nameof(Resource.ErrorJ1939NotSubscribed));
            }
            if (!IsInitialized)
            {
                Init();
            }

            // This replaces the calculation chosen in the constructor and stays in effect for
            // later reads and writes. A connect with a different vendor therefore changes how
            // those operations unlock.
            sakCalc = SeedAndKeyManager.GetSeedAndKeyCalculation(vendor);
            try
            {
                // The list is cleared first, so a rerun never duplicates entries. A run that fails
                // partway leaves only the ECUs found before the failure.
                UdsEcus.Clear();
                // The address-claim request is awaited to completion before BusClients is
                // enumerated below.
                await J1939NetworkManagerService.SendRequestForAddressClaimAsync(false).ConfigureAwait(false);
                // A sorted hash set with all clients on the J1939 bus.
                // Nobody knows, why but this set contains the UDS configurator himself.
                // We remove the UDS configurator from this set and create a new set with all clients on the J1939 bus from the perspective of the UDS configurator.
                SortedSet<byte> ecuJ1939DataBaseAddressSet = new SortedSet<byte>();
                // Caller-supplied addresses are merged with the bus clients, and the SortedSet
                // drops duplicates and yields ascending order. Example: noAcAddresses {0x17, 0x00}
                // plus clients {0x00, 0xF9} gives the order 0x00, 0x17, 0xF9.
                foreach (byte noAc in noAcAddresses)
                {
                    ecuJ1939DataBaseAddressSet.Add(noAc);
                }
                foreach (J1939ClientInfo client in J1939NetworkManagerService.BusClients)
                {
                    ecuJ1939DataBaseAddressSet.Add(client.Address);
                }

                // ECUs are queried one after another, each through its own new connection. The
                // tester's current address (for example 0xF9 above, if it holds that one) is
                // skipped.
                foreach (byte ecuSrc in ecuJ1939DataBaseAddressSet)
                {
                    // Verwende einen SortedSet mit allen bisher gefundenen J1939 Clients (J1939 Datenbank) und frage jedes Steuergerät im 
                    // SortedSet nach der ECU Type und der SW Version

                    if (ecuSrc != J1939NetworkManagerService.ClientInfo.Address)
                    {
                        // don't try to connect to UDS configurator =)
                        try
                        {
                            // Only the priority and destination are set here, and the remaining
                            // UdsConfig members keep their defaults.
                            UdsConfig conf = new UdsConfig
                            {
                                Prio = prio,
                                Dest = ecuSrc,
                            };

                            IUdsConnection connection = UdsClient.CreateConnection(this.sakCalc, conf);
                            Tuple<byte, DidF100, DidF181> ecuInfo= await ReadEcuInfoAsync(connection);
                            if (ecuInfo!=null)
                            {
                                string ecuTypeDefault = ecuInfo.Item2.EcuType;
                                string ecuTypeNew = string.Empty;
                                byte ecuAddress = 0;
                                // The software version of the first module becomes the type name
                                // passed to UdsEcu. If there are no modules, the value stays empty
                                // and the ECU is left out below.
                                if (ecuInfo.Item3.Modules.Count >= 1)
                                {
                                    ecuTypeNew = ecuInfo.Item3.Modules[0].SwVersion;
                                }
                                ecuAddress = ecuInfo.Item1;
                                // An ECU is listed only when both the F100 ECU type and the F181
                                // version string are non-empty.
                                if (ecuTypeDefault != string.Empty && ecuTypeNew != string.Empty)
                                {
                                    UdsEcus.Add(new UdsEcu(ecuAddress, ecuTypeNew, ecuTypeDefault));
                                }
                            }
                        }
                        catch (ZenvabexException e)
                        {
                            // Any ZenvabexException skips only this ECU: timeouts log a warning,
                            // negative responses log the NRC code, and all others log the full
                            // exception. Exceptions outside that hierarchy are not caught here, so
                            // they abort the whole scan through the outer catch.
                            if (e is ZenvabexUdsTransportTimeoutException)
                            {
                                Logger.Warn(string.Format("Client with the Address 0x{0} does not answer ReadByIdentifier for DID 0xF100 and 0x181", ecuSrc.ToString("X2")), LoggerType.UdsTool);
                                continue;
                            }
                            if (e is ZenvabexUdsClientNrcException )
                            {
                                Logger.Error(TAG, "SERVICE: 0x" + ecuSrc.ToString("X2") + " : Code: 0x" + (e as ZenvabexUdsClientNrcException).Nrc.ToString("X2") + " - " + e.Message, LoggerType.UdsTool);
                                continue;
                            }
                            else
                            {
                                Logger.Error(string.Format("Client with the Address 0x{0} has a communication error during ReadByIdentifier for DID 0xF100 and 0x181. The ECU will be ignored. - " + e.ToString(), ecuSrc.ToString("X2")), LoggerType.UdsTool);
                                continue;
                            }
                        }
                    }
                }
                // The scan does not affect the result. The result only reports whether the tester
                // ended up at configJ1939Address. Example: configJ1939Address 0xF1 with
                // ClientInfo.Address 0xF9 yields TESTER_ADDRESS_CLAIMED_BY_ANOTHER_ECU.
                connectionResult = UdsConnectionResult.CONNECTION_ESTABLISHED;
                if (configJ1939Address != J1939NetworkManagerService.ClientInfo.Address)
                {
                    connectionResult = UdsConnectionResult.TESTER_ADDRESS_CLAIMED_BY_ANOTHER_ECU;
                }
            }
            catch (Exception e)
            {
                // The original exception appears only in this log entry, because the thrown
                // configurator exception is created without an inner exception.
                Logger.Error(TAG, e.ToString(), LoggerType.UdsTool);
                throw new ZenvabexUdsConfiguratorException(Resource.ErrorConnectionFailed, nameof(Resource.ErrorConnectionFailed));
            }

            return  connectionResult;
        }


       
        /// <param name="parameters">List of parameters to read.</param>
        /// <param name="destinationConfig">The destination config like destinayion address.</param>
        /// <param name="throwExceptionByError">Flag for throwing of stop the process ot not.</param>
        /// <returns>List of all read parameters with their values.</returns>
        public async Task<List<ReadWriteParameterResult>> ReadParametersAsync(List<ConfigurationParameter> parameters, UdsConfig destinationConfig, bool throwExceptionByError = false)
        {
            // Put all read parameters in a list.
            List<ReadWriteParameterResult> readConfigParaList = new List<ReadWriteParameterResult>();

            if (!IsInitialized)
            {
                Init();
            }
            // A single connection serves every parameter and is built with whatever sakCalc holds
            // now. An empty parameter list still creates the connection and returns an empty
            // result.
            IUdsConnection udsConnection = UdsClient.CreateConnection(this.sakCalc, destinationConfig);

            foreach (ConfigurationParameter para in parameters)
            {
                Logger.Info(TAG, "Read Parameter: " + para.GetUid() + ((" 0x" + para.GetDID().ToString("X4"))), LoggerType.UdsTool);

                ConfigurationParameter parameter = null;
                try
                {
                    // Each read uses the parameter's DID and Uid. On success, the newly read
                    // object, not the input parameter, goes into the result.
                    parameter = await udsConnection.SvcReadDataByIdentifierAsync<ConfigurationParameter>(para.GetDID(), para.GetUid()).ConfigureAwait(false);
                    readConfigParaList.Add(new ReadWriteParameterResult(parameter, CONFIG_RESULT.OK));
                }
                catch (Exception e)
                {
                    Logger.Error(TAG, e.ToString(), LoggerType.UdsTool);
                    // On failure, the input parameter takes its place in the result so the caller
                    // can still see which DID failed.
                    parameter = para;
                    // When throwExceptionByError is set, the first failure ends the loop and the
                    // results gathered so far are discarded. Otherwise the list has one entry per
                    // input, in input order.
                    if (throwExceptionByError)
                    {
                        throw new ZenvabexUdsConfiguratorException(string.Format(Resource.ErrorDuringParameterReading, para.Uid),
                            nameof(Resource.ErrorDuringParameterReading), e,new List<object>() { para.Uid });
                    }
                    else
                    {
                        readConfigParaList.Add(new ReadWriteParameterResult(parameter, CONFIG_RESULT.CONFIG_ERROR, e));
                    }
                }
            }
            return readConfigParaList;
        }

        /// <summary>
        /// Sets the SaK calculation
        /// </summary>
        public void SetSeedAndKeyCalculation(string vendor)
        {
            // This overrides whatever the constructor or ConnectAsync last chose. The next
            // ReadParametersAsync or WriteParametersAsync call creates its connection with the new
            // calculation.
            sakCalc = SeedAndKeyManager.GetSeedAndKeyCalculation(vendor);
        }

        /// <summary>
        /// Writes parameters to a ECU.
        /// </summary>
        /// <param name="parameters">List of parameters to write.</param>
        /// <param name="throwExceptionByError">Flag for throwing or stop the process ot not.</param>
        /// <returns>List of parameters with their write status.</returns>
        public async Task<List<ReadWriteParameterResult>> WriteParametersAsync(List<ConfigurationParameter> parameters, UdsConfig destinationConfig, bool throwExceptionByError = false)
        {
            // Put all written parameters in a list.
            List<ReadWriteParameterResult> writeConfigParaList = new List<ReadWriteParameterResult>();

            if (!IsInitialized)
            {
                Init();
            }

            IUdsConnection udsConnection = null;
            try
            {
                // Tester present starts on the shared client before any session change, and the
                // only call that stops it is in the finally block below.
                udsConnection = UdsClient.CreateConnection(this.sakCalc, destinationConfig);
                UdsClient.StartTesterPresent();
                Logger.Info(TAG, "Init Config", LoggerType.UdsTool);
                // The session switches and unlock must succeed before any write. If they fail,
                // control jumps to the outer catch, so no parameter is written and no fingerprint
                // is stored.
                await InitConfigAsync(udsConnection, this.UdsClient);
                foreach (ConfigurationParameter para in parameters)
                {
                    Logger.Info(TAG, "Write " + para.GetUid() + " 0x" + para.GetDID().ToString("X4") + "/" + para.GetDID().ToString(), LoggerType.UdsTool);
                    // Parameters without values are skipped and get no result entry, so the
                    // returned list can be shorter than the input.
                    if (para.Values.Count == 0)
                    {
                        Logger.Error(TAG, "0x" + para.GetDID().ToString("X4") + " has no value to write.", LoggerType.UdsTool);
                        continue;
                    }
                    else
                    {
                        try
                        {
                            await udsConnection.SvcWriteDataByIdentifierAsync(para).ConfigureAwait(false);
                            writeConfigParaList.Add(new ReadWriteParameterResult(para, CONFIG_RESULT.OK));
                        }
                        catch (Exception e)
                        {
                            Logger.Info(TAG, e.ToString(), LoggerType.UdsTool);
                            // The exception thrown here is caught by the outer catch and wrapped
                            // again as ErrorDuringParameterWriteProcess, with this per-parameter
                            // exception as its inner exception.
                            if (throwExceptionByError)
                            {

                                throw new ZenvabexUdsConfiguratorException(string.Format(Resource.ErrorDuringParameterWriting, para.Uid), 
                                    nameof(Resource.ErrorDuringParameterWriting), e, new List<object>() { para.Uid});
                            }
                            writeConfigParaList.Add(new ReadWriteParameterResult(para, CONFIG_RESULT.CONFIG_ERROR, e));
                        }
                    }
                }
                Logger.Info(TAG, "Final Config", LoggerType.UdsTool);
                // This runs even when some writes were recorded as errors, so every write pass
                // that does not throw ends with the fingerprint and the save routine.
                await FinializeConfigAsync(udsConnection);
            }

            catch (Exception e)
            {
                Logger.Error(TAG, e.ToString(), LoggerType.UdsTool);
                throw new ZenvabexUdsConfiguratorException(Resource.ErrorDuringParameterWriteProcess, nameof(Resource.ErrorDuringParameterWriteProcess), e);
            }
            finally
            {
                // The reset to the default session is attempted only when the connection reports
                // an active session other than DEFAULT. This covers failed passes as well as
                // successful ones.
                if (udsConnection != null && udsConnection.ActiveSession != null && udsConnection.ActiveSession != UDS_SESSION.DEFAULT)
                {
                    try
                    {
                        try
                        {
                            await this.SetSessionAsync(udsConnection, UDS_SESSION.DEFAULT).ConfigureAwait(false);
                        }
                        finally
                        {
                            // The nested finally stops tester present even if the session reset
                            // throws. Errors from either call are logged and swallowed, so they
                            // never replace the returned list or the exception already in flight.
                            UdsClient.StopTesterPresent();
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Logger.Error(TAG, "SERVICE: Not positive Response for the changing to default session during UDS configurator clean up: " + ex.Message, LoggerType.UdsTool);
                    }
                }
            }
            return writeConfigParaList;
        }

        /// <summary>
        /// Finished the config process with programming date und save routine.
        /// </summary>
        /// <param name="udsConnection"></param>
        private async Task FinializeConfigAsync(IUdsConnection udsConnection)
        {
            Logger.Info(TAG, "SERVICE: WriteDataByIdentifier 0xF15A Fingerprint", LoggerType.UdsTool);

            // The fingerprint records the local time of this call together with the configurator's
            // TesterSerialNumber.
            await udsConnection.SvcWriteDataByIdentifierAsync(new DidF15A()
            {
                ProgrammingDate = System.DateTime.Now,
                TesterSerialNumber = TesterSerialNumber,
            });
            Logger.Info(TAG, "SERVICE: RoutineControl SaveRoutine", LoggerType.UdsTool);

            // This is called with the arguments 1 and 0x0400 and an empty payload. The returned
            // statuses are only logged, so no status value makes this method fail.
            List<RoutineStatus> resRoutineStatusList = (await udsConnection.SvcRoutineControlAsync(1, 0x0400, new byte[0])).RoutineStatusList;
            foreach (RoutineStatus resRoutineStatus in resRoutineStatusList)
            {
                Logger.Info(TAG, "SERVICE: RoutineControl SaveRoutine status: " + resRoutineStatus.LogText, LoggerType.UdsTool);
            }
        }

        /// <summary>
        /// Sets the ECU into the configuration session and unlocks it.
        /// </summary>
        private async Task InitConfigAsync(IUdsConnection udsConnection, IUdsClient udsClient)
        {

            try
            {
                // The programming session is entered before the configuration session.
                // SecurityAccess, with the argument 19, is requested only after both switches
                // succeed.
                await SetSessionAsync(udsConnection, UDS_SESSION.PROGRAMMING).ConfigureAwait(false);

                await SetSessionAsync(udsConnection, UDS_SESSION.CONFIGURATION).ConfigureAwait(false);

                Logger.Info(TAG, "SERVICE: SecurityAccess ConfigurationSession", LoggerType.UdsTool);
                await udsConnection.SvcSecurityAccessAsync(19, noRetries: false).ConfigureAwait(false);

            }
            catch (ZenvabexUdsClientNrcException e)
            {
                // Both catches only log and rethrow, so the caller receives the original exception
                // unchanged. The NRC case is separated only to give it different log text.
                Logger.Error(TAG, "SERVICE: Negative Response " + e.ToString(), LoggerType.UdsTool);
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(TAG, "SERVICE: " + e.ToString(), LoggerType.UdsTool);
                throw;
            }

        }

        /// <summary>
        /// Reads the ECU type and software information of an ECU.
        /// </summary>
        /// <param name="connection">Connection to the ECU.</param>
        /// <returns>Address of the ECU with its DID 0xF100 and DID 0xF181.</returns>
        private async Task<Tuple<byte, DidF100, DidF181>> ReadEcuInfoAsync(IUdsConnection connection)
        {
            Logger.Info(TAG, "SERVICE Tester Present to 0x" + connection.GetUdsConfig().Dest.ToString("X2"), LoggerType.UdsTool);
            // Two tester-present requests are sent before the session switch. A failure on either
            // propagates to ConnectAsync, which then skips this ECU or aborts the scan, depending
            // on the exception type.
            await connection.SvcTesterPresentAsync().ConfigureAwait(false);
            Logger.Info(TAG, "SERVICE Tester Present to 0x" + connection.GetUdsConfig().Dest.ToString("X2"), LoggerType.UdsTool);
            await connection.SvcTesterPresentAsync().ConfigureAwait(false);

            // The identification DIDs are read in the default session, F100 before F181. If the
            // F100 read fails, F181 is never requested.
            await this.SetSessionAsync(connection, UDS_SESSION.DEFAULT).ConfigureAwait(false);

            Logger.Info(TAG, "SERVICE TO 0x" + connection.GetUdsConfig().Dest.ToString("X2") + " : ReadDataByIdentifier 0xF100", LoggerType.UdsTool);

            DidF100 didF100 = await connection.SvcReadDataByIdentifierAsync<DidF100>(0xF100, ((ushort)0xF100).ToString()).ConfigureAwait(false);
            Logger.Info(TAG, "ReadDataByIdentifier 0xF100 response from 0x" + connection.GetUdsConfig().Dest.ToString("X2") + " : " + Environment.NewLine + didF100.ToString(), LoggerType.UdsTool);

            Logger.Info(TAG, "SERVICE TO 0x" + connection.GetUdsConfig().Dest.ToString("X2") + " : ReadDataByIdentifier 0xF181", LoggerType.UdsTool);

            DidF181 result = await connection.SvcReadDataByIdentifierAsync<DidF181>(0xF181, ((ushort)0xF181).ToString()).ConfigureAwait(false);

            Logger.Info(TAG, "ReadDataByIdentifier 0xF181 result from 0x" + connection.GetUdsConfig().Dest.ToString("X2") + " : " + result.ToString(), LoggerType.UdsTool);
            // The returned address is taken from the connection config, so it equals the
            // destination that ConnectAsync set for this ECU.
            return new Tuple<byte, DidF100, DidF181>(connection.GetUdsConfig().Dest, didF100, result);
        }







        /// <summary>
        /// Switches the connection to the given diagnostic session.
        /// </summary>
        private async Task<DiagnosticSessionControlResponse> SetSessionAsync(IUdsConnection udsConnection, UDS_SESSION sessionToSet)
        {
            // The null check only selects the log text. The session request is sent either way,
            // and its response is returned to the caller.
            if (udsConnection.GetUdsConfig() != null)
            {
                this.Logger.Info(TAG, "SERVICE TO 0x" + udsConnection.GetUdsConfig().Dest.ToString("X2") + " : DiagnosticSessionControl " + sessionToSet.ToString() + " session", LoggerType.UdsTool);
            }
            else
            {
                this.Logger.Info(TAG, "SERVICE DiagnosticSessionControl " + sessionToSet.ToString() + " session", LoggerType.UdsTool);
            }

            return await udsConnection.SvcDiagnosticSessionControlAsync(sessionToSet).ConfigureAwait(false);
        }
    }
}
