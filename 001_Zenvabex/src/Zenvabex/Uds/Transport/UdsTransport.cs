/*
 * Sends UDS requests over ISO-TP on J1939 one at a time per address and returns each response as a
 * task. RequestDataAsync sends PGN 0xDB00 requests at once through FireAndForgetAsync. It hands
 * every other PGN to RequestDataPhyPgnAsync, which adds a work item to the queue for its address
 * key and wakes the consumer. RequestQueueConsumerAsync, started by the constructor, takes an item
 * only while its key is not marked busy in waitingForResponses. The item's finally block clears
 * that mark again. Dispose cancels the token that stops the loop and cancels tasks still waiting.
 */
using Zenvabex.API.Logging;
using Zenvabex.API.Uds.Transport;
using Zenvabex.ISO15765overJ1939;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zenvabex.Uds.Transport
{
    /// <summary>
    /// Dieses Modul kapselt ein bidirektionales UDS-Protokoll auf ISO-TP Transportprotokoll über J1939.
    /// (https://de.wikipedia.org/wiki/Unified_Diagnostic_Services#UDS-Transportprotokoll)
    /// </summary>
    public sealed class UdsTransport : IUdsTransport
    {
        private IIsoTpOverJ1939Internal iso15765TpOverJ1939;
        private ILogger logger;
        /// <summary>
        /// Set whenever an item is enqueued and reset by the consumer once every queue is empty.
        /// The consumer waits on it, so it sleeps while nothing is queued and polls every 10 ms
        /// while something is.
        /// </summary>
        private AsyncManualResetEvent queueEmpty;
        /// <summary>
        /// Async-capable lock shared by enqueuing, address remapping and the consumer's emptiness
        /// check.
        /// </summary>
        private AsyncLock queueLock;
        private IRequestChangedObserver requestChangedObserver;
        /// <summary>
        /// Cancelled in Dispose. This ends the consumer loop and, through the registration each
        /// request takes, cancels tasks not yet completed.
        /// </summary>
        private System.Threading.CancellationTokenSource requestQueueCancellationTokenSource;
        private IUdsTransportConfiguration udsTransportConfiguration;
        private IUdsTransportRequestFactory udsTransportRequestFactory;

        /// <summary>
        /// Dieses Queue ist das Request-Senden-Warteschlangen. Tasks-Queue wird von qeueu-Consumer-Thread verarbeitet.
        /// Der Requests wird in separate Threads verarbeitet, wnn AdressInformation nicht im waitingForResonses ist oder false ist.
        /// </summary>
        private ConcurrentDictionary<J1939AddressInformation, ConcurrentQueue<RequestQueueItem>> waitingRequests;

        /// <summary>
        /// Dieses Queue hält den zuletzt gesendeten Request-Status. Der Status ist entweder False(Response ist empfangen(der Request Request-Sending-Queue nächsten möglich))
        /// oder True(wartet auf Response, der nächste Request muss im Warteschlange warten).
        /// </summary>
        private ConcurrentDictionary<J1939AddressInformation, bool> waitingForResponses;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="iso15765TpOverJ1939">ISO-TP über J1939 Transportprotokoll.</param>
        /// <param name="udsTransportConfiguration"></param>
        public UdsTransport(IUdsTransportRequestFactory udsTransportRequestFactory, ILogger logger, IIsoTpOverJ1939Internal iso15765TpOverJ1939, IUdsTransportConfiguration udsTransportConfiguration)
        {
            this.logger = logger;
            this.udsTransportRequestFactory = udsTransportRequestFactory;
            this.udsTransportConfiguration = udsTransportConfiguration;

            this.iso15765TpOverJ1939 = iso15765TpOverJ1939;
            // Removed again in Dispose. The handler only logs messages that arrive while no
            // request is pending for their key.
            this.iso15765TpOverJ1939.J1939MsgRcvUnbuffered += Iso15765TpOverJ1939J1939MsgRcv;

            queueLock = new AsyncLock();
            queueEmpty = new AsyncManualResetEvent();
            requestChangedObserver = new RequestChangedObserver();
            waitingForResponses = new ConcurrentDictionary<J1939AddressInformation, bool>();
            requestQueueCancellationTokenSource = new System.Threading.CancellationTokenSource();
            // Created just before the consumer loop is started, which reads it on its first pass;
            // the started task is not awaited.
            waitingRequests = new ConcurrentDictionary<J1939AddressInformation, ConcurrentQueue<RequestQueueItem>>();

            //async Wait function
            Task.Run(RequestQueueConsumerAsync);
        }

        /// <summary>
        /// Client-Adresse ändert sich während Software-Download
        /// </summary>
        /// <param name="oldAddress"></param>
        /// <param name="newAddress"></param>
        public void ChangeRequestClientInformation(byte oldAddress, byte newAddress)
        {
            // Enqueuing takes the same lock, so no item can be added to a dictionary while it is
            // being replaced.
            using (this.queueLock.Lock())
            {
                // Both maps are rebuilt with new keys. With oldAddress 0x01 and newAddress 0x02, a
                // key with Src 0x01 and Dest 0x10 becomes one built from 0x02 with the same Dest
                // and Pgn, and it keeps its busy flag.
                var tmpWaitingForResponses = new ConcurrentDictionary<J1939AddressInformation, bool>();
                foreach (var wfr in waitingForResponses)
                {
                    if (wfr.Key.Src == oldAddress)
                    {
                        tmpWaitingForResponses.TryAdd(new J1939AddressInformation(newAddress, wfr.Key.Dest, wfr.Key.Pgn), wfr.Value);
                    }
                    else
                    {
                        tmpWaitingForResponses.TryAdd(wfr.Key, wfr.Value);
                    }
                }
                waitingForResponses = tmpWaitingForResponses;

                var tmpWaitingRequests = new ConcurrentDictionary<J1939AddressInformation, ConcurrentQueue<RequestQueueItem>>();
                foreach (var wr in waitingRequests)
                {
                    if (wr.Key.Src == oldAddress)
                    {
                        // Each queued item keeps its place but gets a new UdsRequestInformation
                        // with newAddress as the second constructor argument and the other fields
                        // copied.
                        foreach (var w in wr.Value)
                        {
                            w.UdsRequestInfo = new UdsRequestInformation(
                                w.UdsRequestInfo.Src,
                                newAddress,
                                w.UdsRequestInfo.Prio,
                                w.UdsRequestInfo.Service,
                                w.UdsRequestInfo.SendData,
                                w.UdsRequestInfo.Pgn,
                                w.UdsRequestInfo.P2Timeout,
                                w.UdsRequestInfo.P2TimeoutExtended);
                        }
                        // The same queue object moves to the new key, so items already queued keep
                        // their order.
                        tmpWaitingRequests.TryAdd(
                            new J1939AddressInformation(newAddress, wr.Key.Dest, wr.Key.Pgn),
                            wr.Value);
                    }
                    else
                    {
                        tmpWaitingRequests.TryAdd(wr.Key, wr.Value);
                    }
                }
                waitingRequests = tmpWaitingRequests;

                // Passes the old and new address to the observer that every created request is
                // given, after both maps are swapped and still inside the lock.
                requestChangedObserver.ProvideDestAddressChanged(oldAddress, newAddress);
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            //Unsubscribe from iso15765TpOverJ1939
            iso15765TpOverJ1939.J1939MsgRcvUnbuffered -= Iso15765TpOverJ1939J1939MsgRcv;

            // A null waitingRequests marks an already disposed instance, so a second Dispose skips
            // cancelling the nulled token source.
            if (waitingRequests != null)
            {
                // Cancelling wakes the consumer out of WaitAsync and runs the registrations of
                // requests still pending, so their tasks end as cancelled.
                requestQueueCancellationTokenSource.Cancel();
                requestQueueCancellationTokenSource.Dispose();

                waitingRequests = null;
                requestQueueCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Sendet einen UDS Request
        /// </summary>
        /// <param name="udsRequestInfo">Request-Information</param>
        /// <param name="msgProcessingDelay">Verzögerung nach dem Senden. ECU braucht manchmals Zeit, um angeforderte Daten zu vorbereiten.</param>
        /// <returns></returns>
        public async Task FireAndForgetAsync(UdsRequestInformation udsRequestInfo, bool msgProcessingDelay = true)
        {
            // The message body is the service byte followed by SendData. For example, Service 0x10
            // with SendData {0x01} gives Data {0x10, 0x01}.
            var msgBytes = new List<byte>(udsRequestInfo.SendData);
            msgBytes.Insert(0, udsRequestInfo.Service);

            // Pgn is cast to ushort, so only its low 16 bits are sent.
            var message = new Zenvabex.API.J1939.J1939Message
            {
                Data = msgBytes.ToArray(),
                Dest = udsRequestInfo.Dest,
                Src = udsRequestInfo.Src,
                Prio = udsRequestInfo.Prio,
                IsDataPadded = true,
                Pgn = (ushort)udsRequestInfo.Pgn
            };

            await iso15765TpOverJ1939.SendMessageAsync(message).ConfigureAwait(false);

            // The pause runs only when the caller asks for it and the configured delay is non-zero
            // (25 ms by default in UdsTransportConfiguration).
            if (msgProcessingDelay && udsTransportConfiguration.FireAndForgetDelay != TimeSpan.Zero)
            {
                await Task.Delay(udsTransportConfiguration.FireAndForgetDelay).ConfigureAwait(false);
            }
        }

        #region Public Methods

        /// <summary>
        /// Öffentliche Sende-Methode zu Steuergeräte.
        /// </summary>
        /// <param name="udsRequestInfo">Request-Information</param>
        /// <returns>UDS-Response</returns>
        public async Task<UdsRequestResponse> RequestDataAsync(UdsRequestInformation udsRequestInfo)
        {
            // A null or cancelled token source means Dispose has run, so nothing is sent or
            // queued.
            if (requestQueueCancellationTokenSource != null && !requestQueueCancellationTokenSource.IsCancellationRequested)
            {
                // Requests on PGN 0xDB00 skip the per-address queue. They are sent at once, no
                // response is awaited and the caller gets null.
                if ((int)udsRequestInfo.Pgn == 0xDB00)
                {
                    await FireAndForgetAsync(udsRequestInfo).ConfigureAwait(false);
                    return null;
                }
                else
                {
                    // Every other PGN is queued, and the returned task completes only after the
                    // consumer has run the request.
                    return await RequestDataPhyPgnAsync(udsRequestInfo).ConfigureAwait(false);
                }
            }
            else
            {
                throw new OperationCanceledException();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Die Verarbeitung der Abfragen zu Steuergeräten (Requests)
        /// </summary>
        private async Task RequestQueueConsumerAsync()
        {
            try
            {
                while (requestQueueCancellationTokenSource != null && !requestQueueCancellationTokenSource.IsCancellationRequested)
                {
                    // Waits until an item has been enqueued since the last reset. Cancellation
                    // ends the wait with OperationCanceledException, which is caught below.
                    await queueEmpty.WaitAsync(requestQueueCancellationTokenSource.Token).ConfigureAwait(false);

                    foreach (var q in waitingRequests)
                    {
                        //Wenn kein Status für die Queue vorhanden ist, dann wird der Status false angelegt
                        if (!waitingForResponses.ContainsKey(q.Key))
                        {
                            waitingForResponses.TryAdd(q.Key, false);
                        }

                        //Wenn der Status von Queue false ist, dann wird der erste Request aus der Queue entnommen und ein neuer Thread gestartet
                        if (!waitingForResponses[q.Key])
                        { 
                            // At most one item is taken per key on each pass, and only while the
                            // key is not busy. Two requests to the same key are therefore
                            // dispatched one after the other, with the second sent only once the
                            // first has finished.
                            if (q.Value.TryDequeue(out var req))
                            {
                                //Setze den Status der Queue auf belegt
                                waitingForResponses[q.Key] = true;
                                //Neuer Thread für Request-Abwicklung
                                Task.Run(async () =>
                                {
                                    // The dispatched task is not awaited, so the loop moves on to
                                    // other keys at once.
                                    await req.RequestFunction(req.UdsRequestInfo).ConfigureAwait(false);
                                });
                            }
                        }
                    }
                    using (await queueLock.LockAsync().ConfigureAwait(false))
                    {
                        // If any queue still holds items, for example behind a busy key, the event
                        // stays set and the loop polls again after the 10 ms delay.
                        if (waitingRequests.Values.All(p => p.Count == 0))
                        {
                            queueEmpty.Reset();
                        }
                    }
                    await Task.Delay(10).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                logger.Debug("RequestQueueConsumer thread canceled!", LoggerType.DATA);
            }
            catch (Exception e)
            {
                // Any other exception ends this loop, and the consumer is started again so that
                // queued requests are still run.
                logger.Debug("RequestQueueConsumer " + e.ToString(), LoggerType.DATA);
                // The restarted consumer is a new task that is not awaited. The pause keeps a
                // fault that repeats from restarting in a tight loop.
                await Task.Delay(10).ConfigureAwait(false);
                Task.Run(RequestQueueConsumerAsync);
            }
        }

        /// <summary>
        /// Eingegangene ISO-TP-Nachrichten behandeln
        /// </summary>
        private void Iso15765TpOverJ1939J1939MsgRcv(object sender, Zenvabex.API.J1939.J1939Message e)
        {
            // The received message is turned into a key with the same
            // UdsResponseAddressInformation type used for queue keys.
            var m = new UdsResponseAddressInformation(e);
            if (!waitingForResponses.ContainsKey(m.AddressInformation) || waitingForResponses[m.AddressInformation] == false)
            {
                // Nothing is delivered to a request here. A message whose key has no entry or a
                // false flag is only logged as a warning.
                logger.Warn("Get ISO-TP message but no request is pending. " + GetHashCode().ToString() + "\n" + e.ToString(), LoggerType.DATA);
            }
        }

        /// <summary>
        /// Schreibende und rückmeldende Requests sind gleich.
        /// </summary>
        /// <param name="udsRequestInfo">Sende-Daten</param>
        /// <returns>Ergebnis</returns>
        private Task<UdsRequestResponse> RequestDataPhyPgnAsync(UdsRequestInformation udsRequestInfo)
        {
            // The caller's task is completed from inside the queued work item, after this method
            // has returned.
            var future = new TaskCompletionSource<UdsRequestResponse>();
            if (!requestQueueCancellationTokenSource.IsCancellationRequested)
            {
                int summeRequestQueue = 0;
                foreach (var qu in waitingRequests.Values)
                {
                    summeRequestQueue += qu.Count;
                }
                logger.Debug("RequestData Service 0x" + udsRequestInfo.Service.ToString("X2") + " Queue length " + summeRequestQueue + " To 0x" + udsRequestInfo.Dest.ToString("X2"), LoggerType.DATA);

                // If Dispose cancels the token before the item finishes, the task ends as
                // cancelled. The TrySet calls let the first outcome win.
                var registration = requestQueueCancellationTokenSource.Token.Register(() => future.TrySetCanceled());
                var info = new UdsResponseAddressInformation(udsRequestInfo);
                // Creating the queue, enqueuing and setting queueEmpty happen under one lock.
                // Otherwise the consumer's empty check could reset the event just after an item
                // was added.
                using (queueLock.Lock())
                {
                    if (!waitingRequests.ContainsKey(info.AddressInformation))
                    {
                        waitingRequests.TryAdd(info.AddressInformation, new ConcurrentQueue<RequestQueueItem>());
                    }

                    waitingRequests[info.AddressInformation].Enqueue(new RequestQueueItem(udsRequestInfo, async (udsRequestInformation) =>
                    {
                        // A new request object is made for each item from its request information
                        // as it stands at dispatch, including any address remapping.
                        var request = udsTransportRequestFactory.GetUdsTransportRequestInstance(udsRequestInformation, requestChangedObserver);
                        try
                        {
                            UdsRequestResponse response = null;
                            try
                            {
                                response = await request.RequestDataAsync().ConfigureAwait(false);
                            }
                            finally
                            {
                                // Clearing the busy flag in finally lets the consumer dispatch the
                                // next item for this key even when the request throws. The key is
                                // taken from the request object.
                                waitingForResponses[request.UdsResponseAddressInformation.AddressInformation] = false;

                                request.Dispose();
                                registration.Dispose();
                            }
                            // This runs after the finally block, so the next queued item may be
                            // dispatched before this caller sees its result.
                            future.TrySetResult(response);
                        }
                        catch (Exception e)
                        {
                            // Exceptions from RequestDataAsync reach this catch after the finally
                            // block has run, and they fault the caller's task.
                            future.TrySetException(e);
                        }
                    }));
                    queueEmpty.Set();
                }

            }
            else
            {
                // A disposed transport returns a faulted task here, not a cancelled one.
                future.SetException(new System.OperationCanceledException());
            }

            return future.Task;
        }
        #endregion
    }
}
