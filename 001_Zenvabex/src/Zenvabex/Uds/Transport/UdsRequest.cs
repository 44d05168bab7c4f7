/*
 * Sends one UDS request over ISO 15765 on J1939 and waits for the matching response through a
 * TaskCompletionSource that transport events complete. The constructor subscribes to the transport
 * and address-change events and builds a one-shot P2 timer. RequestDataAsync builds the request
 * frame, sends it, then starts the timer and stopwatch and awaits the task. Matching received
 * messages complete the task with data or a negative response code, while a response-pending code
 * restarts the timer with the extended timeout. Timeouts, wrong sequence numbers and failed sends
 * fault the task instead, and Dispose detaches every handler this instance registered.
 */
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions.Uds.Transport;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.Properties;
using Zenvabex.Util;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace Zenvabex.Uds.Transport {
    public sealed class UdsRequest : IUdsRequest, IDisposable {
        /// <summary>
        /// Service id that marks a UDS negative response; its third byte carries the response code.
        /// </summary>
        private const byte TP_NRC_ID = 0x7F;
        /// <summary>
        /// Negative response code meaning the ECU needs more time, which extends the wait instead
        /// of ending the request.
        /// </summary>
        private const byte TP_NRC_RESPONSE_PENDING = 0x78;
        private IIsoTpOverJ1939Internal iso15765TpOverJ1939;
        private ILogger logger;
        private Timer p2Timer;
        private IRequestChangedObserver requestChangedObserver;
        private Stopwatch stopwatch;
        private UdsRequestInformation udsRequestInformation;
        /// <summary>
        /// Created anew by each RequestDataAsync call; every completion path uses Try* methods, so
        /// the first outcome wins and later events are ignored.
        /// </summary>
        private TaskCompletionSource<UdsRequestResponse> udsRequestResponse;
        private IUdsTransportConfiguration udsTransportConfiguration;

        public UdsRequest(UdsRequestInformation udsRequestInfo, IIsoTpOverJ1939Internal iso15765TpOverJ1939, ILogger logger,
                          IUdsTransportConfiguration udsTransportConfiguration, IRequestChangedObserver requestChangedObserver) {
            this.requestChangedObserver = requestChangedObserver;
            // The handlers see every message on the shared transport, so each one filters by
            // comparing address information with UdsResponseAddressInformation.
            this.requestChangedObserver.DestAddressChanged += RequestChangedObserverDestAddressChanged;
            this.udsTransportConfiguration = udsTransportConfiguration;
            this.logger = logger;
            this.iso15765TpOverJ1939 = iso15765TpOverJ1939;
            this.iso15765TpOverJ1939.J1939MsgRcvUnbuffered += Iso15765TpOverJ1939MsgRcv;
            this.iso15765TpOverJ1939.SequenceNumberWrongUnbuffered += Iso15765TpOverJ1939SequenceNumberWrong;
            this.iso15765TpOverJ1939.FirstFrameReceivedUnbuffered += Iso15765TpOverJ1939FirstFrameReceived;
            this.iso15765TpOverJ1939.ReceiveTimeout += Iso15765TpOverJ1939ReceiveTimeout;
            this.udsTransportConfiguration = udsTransportConfiguration;
            udsRequestInformation = udsRequestInfo;
            UdsResponseAddressInformation = new UdsResponseAddressInformation(udsRequestInformation);
            stopwatch = new Stopwatch();
            // Initial interval is the normal P2 timeout plus bus delay, e.g. 50 ms + 20 ms = 70
            // ms; AutoReset false makes it fire once per Start.
            p2Timer = new Timer(udsRequestInformation.P2Timeout.TotalMilliseconds + udsTransportConfiguration.P2BusDelay.TotalMilliseconds);
            p2Timer.AutoReset = false;
            p2Timer.Elapsed += RequestTimeout;
        }

        public UdsResponseAddressInformation UdsResponseAddressInformation { get; private set; }

        /// <summary>
        /// Detaching the handlers stops the transport and observer from calling into a disposed
        /// request; nulling p2Timer makes a second Dispose skip the timer block.
        /// </summary>
        public void Dispose() {
            requestChangedObserver.DestAddressChanged -= RequestChangedObserverDestAddressChanged;
            iso15765TpOverJ1939.J1939MsgRcvUnbuffered -= Iso15765TpOverJ1939MsgRcv;
            iso15765TpOverJ1939.SequenceNumberWrongUnbuffered -= Iso15765TpOverJ1939SequenceNumberWrong;
            iso15765TpOverJ1939.FirstFrameReceivedUnbuffered -= Iso15765TpOverJ1939FirstFrameReceived;
            iso15765TpOverJ1939.ReceiveTimeout -= Iso15765TpOverJ1939ReceiveTimeout;

            if (p2Timer != null) {
                stopwatch.Stop();
                p2Timer.Dispose();
                p2Timer.Elapsed -= RequestTimeout;
                p2Timer = null;
            }
        }

        public async Task<UdsRequestResponse> RequestDataAsync() {
            udsRequestResponse = new TaskCompletionSource<UdsRequestResponse>();
            J1939Message requestMessage = new J1939Message() {
                Identifier = Utils.Gen29BitCanId(udsRequestInformation.Prio, (ushort)udsRequestInformation.Pgn, udsRequestInformation.Dest, udsRequestInformation.Src),
                Data = new byte[udsRequestInformation.SendData.Length + 1]
            };
            // Payload is the service byte followed by SendData, so 2 bytes of SendData give a
            // 3-byte Data array with SendData at offsets 1 and 2.
            requestMessage.Data[0] = udsRequestInformation.Service;
            Buffer.BlockCopy(udsRequestInformation.SendData, 0, requestMessage.Data, 1, udsRequestInformation.SendData.Length);
            SendStatus sendStatus = await iso15765TpOverJ1939.SendMessageAsync(requestMessage).ConfigureAwait(false);
            // A failed send faults the task here, and the code still reaches the await below,
            // which then throws at once because the task is already completed.
            SendStatusHandler(sendStatus);

            UdsRequestResponse response = null;
            try {
                // Timing starts only after the send finishes, so P2 counts from the end of
                // transmission.
                stopwatch.Start();
                p2Timer.Start();
                response = await WaitForResponseAsync().ConfigureAwait(false);
            }
            finally {
                // Runs on success and on exception alike, so the timer cannot fire after the
                // request has ended.
                stopwatch.Stop();
                p2Timer.Stop();
            }

            return response;
        }

        /// <summary>
        /// A matching first frame means a multi-frame response has started; stopping P2 leaves the
        /// rest of the transfer to the ISO-TP receive timeout handled below.
        /// </summary>
        private void Iso15765TpOverJ1939FirstFrameReceived(object sender, DataReceivedFromClientEventArgs e) {
            UdsResponseAddressInformation responseInfo = new UdsResponseAddressInformation(e.CurrentlyReceivedMessagePart);
            if (UdsResponseAddressInformation == responseInfo) {
                stopwatch.Stop();
                if (p2Timer != null) {
                    p2Timer.Stop();
                }
            }
        }

        private void Iso15765TpOverJ1939MsgRcv(object sender, J1939Message e) {
            try {
                UdsResponseAddressInformation responseInfo = new UdsResponseAddressInformation(e);

                // A negative response carries 0x7F as its service id, so it cannot equal the
                // expected response info; it is accepted when only the address part matches.
                if (UdsResponseAddressInformation == responseInfo || (UdsResponseAddressInformation.AddressInformation == responseInfo.AddressInformation && responseInfo.ServiceId == TP_NRC_ID)) {
                    if (responseInfo.ServiceId != TP_NRC_ID) {
                        udsRequestResponse.TrySetResult(new UdsRequestResponse(responseInfo, e.Data, 0));
                    }
                    else {
                        // Index 2 holds the response code; a message shorter than 3 bytes throws
                        // here and the catch below faults the task.
                        if (e.Data[2] == TP_NRC_RESPONSE_PENDING) {
                            ResetP2Timer();
                        }
                        else {
                            // Any other negative code ends the request with empty data and the
                            // code as the third argument.
                            udsRequestResponse.TrySetResult(new UdsRequestResponse(responseInfo, new byte[0], e.Data[2]));
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Any exception during parsing or matching faults the awaiting task instead of
                // escaping into the transport's event dispatch.
                udsRequestResponse.TrySetException(ex);
            }
        }

        private void Iso15765TpOverJ1939ReceiveTimeout(object sender, DataReceivedFromClientEventArgs e) {
            UdsResponseAddressInformation responseInfo = new UdsResponseAddressInformation(e.CurrentlyReceivedMessagePart);
            // Only a timeout on this request's own response faults it; timeouts on other exchanges
            // are ignored.
            if (UdsResponseAddressInformation == responseInfo) {
                logger.Error("ISO-TP timeout during message receiving. Request canceled.", LoggerType.File);
                udsRequestResponse.TrySetException(new ZenvabexUdsTransportException(Resource.ErrorUdsTransportIsoTpTimeout, "ErrorUdsTransportIsoTpTimeout"));
            }
        }

        private void Iso15765TpOverJ1939SequenceNumberWrong(object sender, DataReceivedFromClientEventArgs e) {
            UdsResponseAddressInformation responseInfo = new UdsResponseAddressInformation(e.CurrentlyReceivedMessagePart);
            if (UdsResponseAddressInformation == responseInfo) {
                logger.Error("Wrong sequence number in consecutive frame. Request canceled.", LoggerType.File);
                udsRequestResponse.TrySetException(new ZenvabexUdsTransportException(Resource.ErrorUdsTransportWrongSequenceNumber, "ErrorUdsTransportWrongSequenceNumber"));
            }
        }

        /// <summary>
        /// Runs the action only while the request is still pending.
        /// </summary>
        private void ProcessEvent(Action obj) {
            if (!udsRequestResponse.Task.IsCompleted) {
                obj();
            }
        }

        private void RequestChangedObserverDestAddressChanged(object sender, AddressChangedEventArgs e) {
            // Acts only when the address that changed is this request's destination, e.g. Dest
            // 0x10 with OldAddress 0x10.
            if (udsRequestInformation.Dest == e.OldAddress) {
                // Rebuilds the request info with the new destination and all other fields kept.
                udsRequestInformation = new UdsRequestInformation(udsRequestInformation.Src, e.NewAddress, udsRequestInformation.Prio, udsRequestInformation.Service,
                                                                  udsRequestInformation.SendData, udsRequestInformation.Pgn, udsRequestInformation.P2Timeout,
                                                                  udsRequestInformation.P2TimeoutExtended);
                // Recomputes the expected response address, so responses from the new address
                // still match.
                UdsResponseAddressInformation = new UdsResponseAddressInformation(udsRequestInformation);
            }
        }


        /// <summary>
        /// Raised on a timer thread once the interval passes with no final response.
        /// </summary>
        private void RequestTimeout(object sender, EventArgs e) {
            stopwatch.Stop();
            // The elapsed time counts from the start of the wait, or from the last
            // response-pending message if ResetP2Timer restarted the stopwatch.
            logger.Error("Request timeout after " + stopwatch.ElapsedMilliseconds + " ms.", LoggerType.File);
            udsRequestResponse.TrySetException(new ZenvabexUdsTransportTimeoutException(Resource.ErrorRequestTimeout, "ErrorRequestTimeout"));
        }

        private void ResetP2Timer() {
            if (p2Timer != null) {
                p2Timer.Stop();
                // Switches to the extended timeout plus bus delay, e.g. 5000 ms + 20 ms = 5020 ms;
                // later RequestDataAsync calls keep this interval because nothing resets it.
                p2Timer.Interval = udsRequestInformation.P2TimeoutExtended.TotalMilliseconds + udsTransportConfiguration.P2BusDelay.TotalMilliseconds;
                logger.Info("RESPONSE PENDING " + p2Timer.Interval + "ms", LoggerType.File);
                p2Timer.Start();
                // Restart, not Start, so the logged elapsed time on timeout covers only the
                // current pending window.
                stopwatch.Restart();
            }
        }

        private void SendStatusHandler(SendStatus sendStatus) {
            // Complete leaves the task pending for the response; every other status faults it with
            // its own resource message.
            switch (sendStatus) {
                case SendStatus.ErrorTimeout: {
                    logger.Warn("Timeout while send data. Request canceled.", LoggerType.File);
                    udsRequestResponse.TrySetException(new ZenvabexUdsTransportException(Resource.ErrorUdsTransportEcuTimeout, "ErrorUdsTransportEcuTimeout"));
                    break;
                }

                case SendStatus.ErrorOverflow: {
                    logger.Warn("ECU Overflow while send data. Request canceled.", LoggerType.File);
                    udsRequestResponse.TrySetException(new ZenvabexUdsTransportException(Resource.ErrorUdsTransportEcuOverflow, "ErrorUdsTransportEcuOverflow"));
                    break;
                }

                case SendStatus.Complete: {
                    break;
                }

                default: {
                    logger.Warn("Unknown send status while send data. Request canceled.", LoggerType.File);
                    udsRequestResponse
                        .TrySetException(new ZenvabexUdsTransportException(Resource.ErrorUdsTransportUnknownStatusDuringSending,
                                                                        "ErrorUdsTransportUnknownStatusDuringSending"));
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the task of the current TaskCompletionSource, so it must be called after
        /// RequestDataAsync creates that source.
        /// </summary>
        private Task<UdsRequestResponse> WaitForResponseAsync() {
            return udsRequestResponse.Task;
        }
    }
}
