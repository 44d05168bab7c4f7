namespace Zenvabex.Uds
{
    using System;
    using System.Threading.Tasks;

    using Zenvabex;
    using Zenvabex.API.J1939;
    using Zenvabex.API.Logging;
    using Zenvabex.API.Uds;
    using Zenvabex.API.Uds.DID;
    using Zenvabex.API.Uds.RequestInterface;
    using Zenvabex.API.Uds.RequestInterface.Requests;
    using Zenvabex.API.Uds.RequestInterface.Responses;
    using Zenvabex.API.Uds.Transport;

    using Zenvabex.Exceptions;
    using Zenvabex.Exceptions.Uds;
    using Zenvabex.ISO15765overJ1939;

    using Properties;

    using SAK;

    /// <summary>
    /// UDS ECU client connected to a transport layer with a network manager
    /// </summary>
    public sealed class UdsConnection : IUdsConnection
    {
        private const string TAG = "UdsConnection";

        private IJ1939NetworkManager j1939NetworkManager;

        private ILogger logger;

        private SeedAndKey seedAndKeyImpl;

        private UdsConfig udsConfig;
        private IUdsRequestBasedClient udsRequestBasedClient;
        private IUdsTransport udsTransport;

        /// <summary>
        /// Initializes a new instance of the <see cref="UdsConnection"/> class.
        /// </summary>
        /// <param name="udsConfig">UDS configuration</param>
        /// <param name="udsRequestBasedClient">Service request handler</param>
        /// <param name="logger">Logger implementation</param>
        /// <param name="seedAndKeyImpl">Security algorithm for SeedAndKey service</param>
        /// <param name="j1939NetworkManager">J1939 network manager</param>
        /// <param name="udsClientConfiguration">UDS client configuration settigns</param>
        /// <param name="udsTransport">UDS transport layer component</param>
        public UdsConnection(UdsConfig udsConfig, IUdsRequestBasedClient udsRequestBasedClient, ILogger logger, SeedAndKey seedAndKeyImpl, IJ1939NetworkManager j1939NetworkManager, IUdsClientConfiguration udsClientConfiguration, IUdsTransport udsTransport)
        {
            // The client address is read from the network manager on every request, not stored
            // here, so address changes on the local side apply to later requests.
            this.logger = logger;
            this.udsConfig = udsConfig;
            this.j1939NetworkManager = j1939NetworkManager;

            // A fresh connection starts in the default session with the configured P2 and P2*
            // until a session control response replaces them.
            this.P2Timeout = udsClientConfiguration.P2DefaultTimeout;
            this.P2TimeoutExtended = udsClientConfiguration.P2DefaultTimeoutExtended;
            this.ActiveSession = UDS_SESSION.DEFAULT;
            this.udsRequestBasedClient = udsRequestBasedClient;

            this.seedAndKeyImpl = seedAndKeyImpl;
            this.udsTransport = udsTransport;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UdsConnection"/> class.
        /// </summary>
        /// <param name="udsConfig">UDS configuration</param>
        /// <param name="actualSession">Active diagnostic session</param>
        /// <param name="udsRequestBasedClient">Service request handler</param>
        /// <param name="logger">Logger implementation</param>
        /// <param name="seedAndKeyImpl">Security algorithm for SeedAndKey service</param>
        /// <param name="j1939NetworkManager">J1939 network manager</param>
        /// <param name="udsClientConfiguration">UDS client configuration settigns</param>
        /// <param name="udsTransport">UDS transport layer component</param>
        /// <param name="p2Timeout">Actual P2 timeout value</param>
        /// <param name="p2TimeoutExtended">Actual P2* timeout value</param>
        public UdsConnection(UdsConfig udsConfig, UDS_SESSION? actualSession, IUdsRequestBasedClient udsRequestBasedClient, ILogger logger, SeedAndKey seedAndKeyImpl, IJ1939NetworkManager j1939NetworkManager, IUdsClientConfiguration udsClientConfiguration, IUdsTransport udsTransport, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended)
            : this(udsConfig, udsRequestBasedClient, logger, seedAndKeyImpl, j1939NetworkManager, udsClientConfiguration, udsTransport)
        {
            // Lets a connection be rebuilt with a session and timeouts already negotiated; a null
            // session means the current session is unknown.
            this.ActiveSession = actualSession;
            this.P2Timeout = p2Timeout;
            this.P2TimeoutExtended = p2TimeoutExtended;
        }

        /// <inheritdoc />
        public UDS_SESSION? ActiveSession { get; private set; }

        /// <inheritdoc />
        public TimeSpan P2Timeout { get; private set; }

        /// <inheritdoc />
        public TimeSpan P2TimeoutExtended { get; private set; }

        /// <inheritdoc />
        public bool EcuHasChangedTheAddress(byte newAddress)
        {
            // Only a real address change reroutes the transport; passing the current address is a
            // no-op that returns false.
            if (this.udsConfig.Dest != newAddress)
            {
                // The transport is told old and new address before the config is updated, because
                // it needs the old value to find the existing request routing.
                this.udsTransport.ChangeRequestClientInformation(this.udsConfig.Dest, newAddress);
                this.udsConfig.Dest = newAddress;
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public UdsConfig GetUdsConfig()
        {
            // create new instance so that UdsCinfig will be immutable
            return new UdsConfig(this.udsConfig);
        }

        /// <inheritdoc />
        public async Task<CommunicationControlResponse> SvcCommunicationControlAsync(byte controlType, byte communicationType)
        {
            // 1) send request
            CommunicationControl svcRequest = new CommunicationControl(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                controlType,
                communicationType);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<CommunicationControlResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<ControlDTCSettingResponse> SvcControlDTCSettingAsync(UDS_SVC_DTC_SETTING_TYPE dtcSettingType)
        {
            // 1) send request
            ControlDTCSetting svcRequest = new ControlDTCSetting(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                dtcSettingType);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<ControlDTCSettingResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<DiagnosticSessionControlResponse> SvcDiagnosticSessionControlAsync(UDS_SESSION udsSession)
        {
            this.logger.Info(TAG, "Set UDS_SESSION: " + udsSession.ToString());

            // 1) send request
            DiagnosticSessionControl svcRequest = new DiagnosticSessionControl(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                udsSession);

            // 2) wait for the response
            var svcResponse = await this.udsRequestBasedClient.SendRequestAsync<DiagnosticSessionControlResponse>(svcRequest).ConfigureAwait(false);

            // 3) store P2Timeout settigns and the UDS_SESSION
            this.P2Timeout = TimeSpan.FromMilliseconds(svcResponse.P2ServerMaxMs);
            // P2* arrives in units of 10 ms, e.g. a raw value of 500 gives 5000 ms; P2 arrives
            // directly in milliseconds.
            this.P2TimeoutExtended = TimeSpan.FromMilliseconds(svcResponse.P2ServerMax10Ms * 10);
            // Session and timeouts are updated only after a successful response; if the request
            // throws, the previous session and timeouts stay in force.
            this.ActiveSession = svcResponse.UdsSession;

            this.logger.Info(TAG, "New session (" + this.ActiveSession.ToString() + ") P2 timeout " + this.P2Timeout.TotalMilliseconds.ToString() + "ms" +
                                  ", P2* timeout " + this.P2TimeoutExtended.TotalMilliseconds.ToString() + "ms");

            // 4) return the response
            return svcResponse;
        }

        /// <inheritdoc />
        public async Task<ECUResetResponse> SvcECUResetAsync(bool hardReset)
        {
            // 1) send request
            ECUReset svcRequest = new ECUReset(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                hardReset);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<ECUResetResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<ReadDataByIdentifierResponse> SvcReadDataByIdentifierAsync(ushort identifier, string uid)
        {
            // 1) send request
            ReadDataByIdentifier svcRequest = new ReadDataByIdentifier(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                identifier,
                uid);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<ReadDataByIdentifierResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <typeparam name="T">Type of returned DID class</typeparam>
        /// <param name="identifier">diagnostic identifier</param>
        /// <param name="uid">unique identifier of the request. Will be filled out to all responses</param>
        /// <returns>typed DID class</returns>
        public async Task<T> SvcReadDataByIdentifierAsync<T>(ushort identifier, string uid)
            where T : IDiagnosticIdentifier
        {
            // 1) send request
            // 2) wait for the response
            ReadDataByIdentifierResponse response = await this.SvcReadDataByIdentifierAsync(identifier, uid).ConfigureAwait(false);

            // Only a cast failure is converted to a parse exception; errors from sending the
            // request pass through unchanged.
            try
            {
                // 3) cast the diagnostic data to given type
                // 6) return the response
                return response.GetTypedDiagnosticData<T>();
            }
            catch (InvalidCastException e)
            {
                // 4) log input
                this.LogCastException(response, typeof(T), e);

                // 5) return parse exception
                throw new ZenvabexParseException(Resource.ErrorCorruptedDidDataReceived, "ErrorCorruptedDidDataReceived", e);
            }
        }

        /// <inheritdoc />
        public async Task<ReadMemoryByAddressResponse> SvcReadMemoryByAddressAsync(uint address, uint size)
        {
            // 1) send request
            ReadMemoryByAddress svcRequest = new ReadMemoryByAddress(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                address,
                size);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<ReadMemoryByAddressResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<RequestDownloadResponse> SvcRequestDownloadAsync(byte dataFormatIdentifier, byte addressAndLengthFormatIdentifier, byte[] memoryAddress, byte[] memorySize)
        {
            // The byte arrays are checked up front so a null fails here, before any request is
            // built or sent.
            if (memoryAddress == null)
            {
                throw new ArgumentNullException("memoryAddress");
            }

            if (memorySize == null)
            {
                throw new ArgumentNullException("memorySize");
            }

            // 1) send request
            RequestDownload svcRequest = new RequestDownload(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                addressAndLengthFormatIdentifier,
                dataFormatIdentifier,
                memoryAddress,
                memorySize);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<RequestDownloadResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<RequestTransferExitResponse> SvcRequestTransferExitAsync()
        {
            // 1) send request
            RequestTransferExit svcRequest = new RequestTransferExit(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<RequestTransferExitResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<RoutineControlResponse> SvcRoutineControlAsync(byte subFunction, ushort routineIdentifier, byte[] routineControlOptionRecord)
        {
            if (routineControlOptionRecord == null)
            {
                throw new ArgumentNullException("routineControlOptionRecord");
            }

            // 1) send request
            RoutineControl svcRequest = new RoutineControl(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                subFunction,
                routineIdentifier,
                routineControlOptionRecord);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<RoutineControlResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<SecurityAccessResponse> SvcSecurityAccessAsync(int secLevel, bool noRetries = true)
        {
            // To start a security access programming attempt to this unit, a tester shall first send a “RequestSeed” using access mode 0x1 (request seed level 1) and wait for a response. If the received response is a “positiveResponse” including a seed other than 0 the tester shall calculate the response to the received seed using a pre-defined algorithm and send “SendKey” using access mode 0x2(send key level 1). If the received response again contains a seed other than 0 or negative response the seed&key calculation is rejected. If the received response to the “SendKey” is a “PositiveResponse” (0x67,0x02, ...) the seed&key dialog is finished. The multiple Seed&Key dialog sequences indicate a problem with the tester. (Tester sent correct sequence, ECU respond with success or seed&Key re-verification check fails e.g. access are not granted). In this case, the ECU asks for a timeout period of at least 10 seconds before further security access service are allowed. The time will be restarted in any case when a security access request is rejected. The tester receives a sessionTimeOutPeriod after each negative Seed&Key response (DID F1B1). If this session time is longer than one second, no request is wasted to open the ECU. During this time period the ECU accept further access requests and terminates each further seed&key dialog with a negative response 0x7F,0x27. The tester receives the information how many seed&key trials are left in the “SeedAndKeyTrails” DID (0xF1B2)
            bool secAccessReady = true;

            // Stays null only if the loop never sends; a value is always assigned before the
            // sendKey step returns normally, so on success this holds the sendKey response, not
            // the seed response.
            SecurityAccessResponse udsRequestResponse = null;
            // The loop repeats only while secAccessReady is false, which the 0x37 branch sets
            // before waiting; every other path either returns, throws, or resets it to true at the
            // end of the body, so a 0x35 or other NRC retries exactly once per pass.
            do
            {
                // loop on NRC 0x37
                try
                {
                    // 1) send SecurityAccess.requestSeed with secLevel
                    SecurityAccess svcRequest = new SecurityAccess(this.j1939NetworkManager.ClientInfo.Address,
                        this.udsConfig.Dest,
                        UDS_PGN.UDS_PHYSICAL_REQUEST,
                        this.udsConfig.Prio,
                        this.P2Timeout,
                        this.P2TimeoutExtended,
                        (byte)secLevel);

                    // 2) wait for the response
                    udsRequestResponse = await this.udsRequestBasedClient.SendRequestAsync<SecurityAccessResponse>(svcRequest).ConfigureAwait(false);

                    // 3) calculate key based on the granted seed, with given seedLevel
                    byte[] seed = udsRequestResponse.Seed.ToArray(); // clone the contents because seed is in Span!
                    // The seed is copied into an array first so its length and contents stay valid
                    // after the response buffer is reused; the key is computed for the
                    // request-seed level, not the send-key level.
                    byte[] key = this.seedAndKeyImpl.CalculateKey(seed.Length, seed, secLevel);

                    // 4) send SecurityAccess.sendKey with key
                    byte nextSecLevel = (byte)(secLevel + 1);
                    // The send-key level is the request-seed level plus one, e.g. secLevel 1 sends
                    // the key with access mode 2; a secLevel of 255 wraps the byte to 0.
                    svcRequest = new SecurityAccess(this.j1939NetworkManager.ClientInfo.Address,
                        this.udsConfig.Dest,
                        UDS_PGN.UDS_PHYSICAL_REQUEST,
                        this.udsConfig.Prio,
                        this.P2Timeout,
                        this.P2TimeoutExtended,
                        nextSecLevel,
                        key);

                    // 5) wait for the response
                    udsRequestResponse = await this.udsRequestBasedClient.SendRequestAsync<SecurityAccessResponse>(svcRequest).ConfigureAwait(false);
                }
                catch (ZenvabexUdsClientNrcException e)
                {
                    // 9) If no retries are allowed then return the caught exception
                    if (noRetries)
                    {
                        // With noRetries set, any NRC from either step reaches the caller
                        // unchanged, so no DID reads or lockout waits happen.
                        throw;
                    }

                    // 1) log input
                    this.logger.Warn(TAG, "SERVICE: SecurityAccess NRC " + e.Message);
                    // The NRC decides the retry path: 0x35 reads the remaining trials and retries,
                    // 0x37 waits out the lockout, and any other code falls to default.
                    byte nrc = e.Nrc;

                    switch (nrc)
                    {
                        // Invalid key: the remaining-trials DID is read only for the log; the
                        // count does not stop the retry.
                        case 0x35:
                            {
                                // 2) If caught exception Nrc is 0x35 (Invalid key) then go to 3
                                this.logger.Info(TAG, "SERVICE: ReadDataByIdentifier 0xF1B2 Seed&KeyTrials");

                                // A failed trials read is logged, not thrown, so the dialog still
                                // continues; the parse exception thrown below is caught here too
                                // if it derives from ZenvabexException.
                                try
                                {
                                    // 3) Send ReadDataByIdentifier "SEED_AND_KEY_TRIALS" service to UDS client
                                    ReadDataByIdentifierResponse response = await this.SvcReadDataByIdentifierAsync((ushort)DidF1B2.DATA_IDENTIFIER, ((ushort)DidF1B2.DATA_IDENTIFIER).ToString()).ConfigureAwait(false);

                                    // 4) Wait response from UDS Client then cast it as SeedAndKeyTrails DID
                                    DidF1B2 didF1B2;
                                    try
                                    {
                                        didF1B2 = response.GetTypedDiagnosticData<DidF1B2>();

                                        // 5) Wailt for response from UDS client
                                        // 6) Log input
                                        this.logger.Info(TAG, "SERVICE: Seed&KeyTrials " + didF1B2.SeedAndKeyTrails.ToString() + " trials left");
                                    }
                                    catch (InvalidCastException cast)
                                    {
                                        // 5) Log input
                                        this.LogCastException(response, typeof(DidF1B2), cast);

                                        // 6) Throw parse exception
                                        throw new ZenvabexParseException(Resource.ErrorCorruptedDidDataReceived, "ErrorCorruptedDidDataReceived", cast);
                                    }

                                    // In a do-while, continue jumps to the condition check;
                                    // secAccessReady is still true here unless an earlier 0x37
                                    // pass cleared it, so this usually leaves the loop and returns
                                    // the last successful response, which may be null.
                                    continue;
                                }
                                catch (ZenvabexException ex)
                                {
                                    // 4) If ReadDataByIdentifier 'SEED_AND_KEY_TRIALS' service failed then log warning
                                    this.logger.Warn(TAG, "SERVICE: Seed&KeyTrials " + ex.ToString());

                                    // Same as the path above: the loop condition decides whether
                                    // another seed request is sent.
                                    continue;
                                }
                            }

                        // Required time delay not expired: the lockout is waited out once; a
                        // second 0x37 before a successful pass rethrows instead of waiting again.
                        case 0x37:
                            {
                                // 2) If caught exception Nrc is 0x37 (Required time delay not expired) then go to 8
                                // 9) Check secAccessReady. If false then return the caught exception
                                if (!secAccessReady)
                                {
                                    // Rethrows the original NRC exception, keeping its stack, so a
                                    // second lockout is not waited out indefinitely.
                                    throw;
                                }

                                // 10) Case secAccessReady is true
                                secAccessReady = false;

                                // Seconds remaining in the lockout, as reported by the unit; the
                                // loop below ends only when it reaches 0.
                                ushort timeoutPeriod;
                                // Each pass reads the remaining period and then sleeps a fixed 10
                                // s regardless of its value, so a period of 25 s costs three reads
                                // and 30 s of waiting, ending on the read that reports 0 plus one
                                // more sleep.
                                do
                                {
                                    // 1) Log input
                                    // 2) Send ReadDataByIdentifier "SEED_AND_KEY_TIMEOUT_PERIOD" service to UDS client
                                    this.logger.Info(TAG, "SERVICE: ReadDataByIdentifier 0xF1B1 Seed&KeyTimeoutPeriod");
                                    // A failure here is not caught by this switch, so a transport
                                    // error or NRC while polling the lockout ends the whole
                                    // dialog.
                                    ReadDataByIdentifierResponse response = await this.SvcReadDataByIdentifierAsync((ushort)DidF1B1.DATA_IDENTIFIER, ((ushort)DidF1B1.DATA_IDENTIFIER).ToString()).ConfigureAwait(false);

                                    // 3) Wait response from UDS Client then cast it as SeedAndKeyTimeoutPeriod DID
                                    DidF1B1 didF1B1;
                                    try
                                    {
                                        // A DID of the wrong type raises InvalidCastException,
                                        // which is turned into a parse exception below and ends
                                        // the dialog.
                                        didF1B1 = response.GetTypedDiagnosticData<DidF1B1>();

                                        // 7) Wailt for response from UDS client
                                        // 8) Store 'SeedAndkeyTimeoutPeriod' to local variable
                                        // 9) Log input
                                        timeoutPeriod = didF1B1.SeedAndKeyTimeoutPeriod;
                                        // Logged before the 10 s sleep, so the reported seconds
                                        // are already stale when the next poll runs.
                                        this.logger.Info(TAG, "SERVICE: Seed&KeyTimeoutPeriod " + didF1B1.SeedAndKeyTimeoutPeriod.ToString() + " seconds left");
                                    }
                                    catch (InvalidCastException cast)
                                    {
                                        // 8) Log input
                                        this.LogCastException(response, typeof(DidF1B1), cast);

                                        // 9) Then throw parse exception
                                        throw new ZenvabexParseException(Resource.ErrorCorruptedDidDataReceived, "ErrorCorruptedDidDataReceived", cast);
                                    }

                                    // 10) Delay async 10 sec
                                    await Task.Delay(10 * 1000).ConfigureAwait(false);

                                    // 11) Repeat while 'SeedAndkeyTimeoutPeriod' is greater than 0
                                }
                                while (timeoutPeriod != 0);

                                // 12) Go to 1
                                continue;
                            }

                        // Any other NRC with retries allowed is swallowed; since secAccessReady
                        // stays true the loop then exits and returns the last response, possibly
                        // null, instead of throwing.
                        default:
                            continue;
                    }
                }

                // 12) Reset secAccessReady to true
                secAccessReady = true;
            }
            while (!secAccessReady);

            // 13) Exit the seedand Key dialog with udsRequestResponse;
            return udsRequestResponse;
        }

        /// <inheritdoc />
        public async Task<TesterPresentResponse> SvcTesterPresentAsync()
        {
            // 1) send request - without suppressPositiveResponse
            TesterPresent svcRequest = new TesterPresent(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                false);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<TesterPresentResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task SvcTesterPresentWithoutResponseAsync()
        {
            // 1) send request - with suppressPositiveResponse
            TesterPresent svcRequest = new TesterPresent(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                true);

            // 2) wait for the function to finish
            await this.udsRequestBasedClient.FireAndForgetAsync(svcRequest, false).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<TransferDataResponse> SvcTransferDataAsync(byte blockSequenceCounter, byte[] transferRequestParameterRecord)
        {
            if (transferRequestParameterRecord == null)
            {
                throw new ArgumentNullException("transferRequestParameterRecord");
            }

            // 1) send request
            TransferData svcRequest = new TransferData(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                blockSequenceCounter,
                transferRequestParameterRecord);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<TransferDataResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<WriteDataByIdentifierResponse> SvcWriteDataByIdentifierAsync(IDiagnosticIdentifier data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // 1) send request
            WriteDataByIdentifier svcRequest = new WriteDataByIdentifier(this.j1939NetworkManager.ClientInfo.Address,
                this.udsConfig.Dest,
                UDS_PGN.UDS_PHYSICAL_REQUEST,
                this.udsConfig.Prio,
                this.P2Timeout,
                this.P2TimeoutExtended,
                data);

            // 2) wait for the response
            // 3) return the response
            return await this.udsRequestBasedClient.SendRequestAsync<WriteDataByIdentifierResponse>(svcRequest).ConfigureAwait(false);
        }

        /// <summary>
        /// The response may carry no diagnostic data; the NULL placeholders keep the log line
        /// complete in that case.
        /// </summary>
        private void LogCastException(ReadDataByIdentifierResponse response, Type type, InvalidCastException ex)
        {
            string dataType = "NULL";
            string uid = "NULL";
            string did = "NULL";
            // Only the data-dependent fields are guarded; response itself is assumed non-null.
            if (response.DiagnosticData != null)
            {
                dataType = response.DiagnosticData.GetType().Name;
                uid = response.DiagnosticData.Uid;
                did = "0x" + response.DiagnosticData.DID.ToString("X");
            }

            this.logger.Error(
                TAG, 
                "Unexpected Diagnostic data. Expected type: " + type.Name + 
                " received:( " + 
                "type: " + dataType + ", " + 
                "UID: " + uid + ", " + 
                "DID: " + did + ", " + 
                "SRC: 0x" + response.SourceAddress.ToString("X") +  ", " +
                "Service ID: 0x" + response.Service.ToString("X") + ", " +
                "PGN: 0x" + response.PGN.ToString("X") + ")", 
                ex);
        }
    }
}
