/*
 * Carries ISO-TP segmented messages over J1939 frames on PGN 0xDA00, in both directions. Outgoing
 * payloads of up to 7 bytes go out as one single frame. Longer ones get a send transfer from the
 * factory, which is kept in messagesToSend until flow control frames drive the consecutive frames
 * out, or until a timeout or error ends it. Incoming frames arrive through the client's unbuffered
 * receive event and are dispatched by the frame-type nibble. Multi-frame transfers are reassembled
 * in messagesToReceive, keyed by address information. Reassembled messages, first frames and
 * sequence errors are raised twice: at once as the Unbuffered event, and later through the
 * external event buffer service, which calls ProcessBufferedEvent to raise the buffered twin.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvabex.API.J1939;
using RalroRex;
using Zenvabex.API.Can;
using Zenvabex.Exceptions.Uds.Transport;
using Zenvabex.API.Logging;
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.Util;

namespace Zenvabex.ISO15765overJ1939
{
    /// <summary>
    /// Owns every pending transfer object in its two dictionaries; Dispose releases them and
    /// unregisters the buffered-event action.
    /// </summary>
    public sealed class IsoTpOverJ1939 : IIsoTpOverJ1939Internal, IDisposable
    {
        #region IsoTpOverJ1939 implementation
        /// <inheritdoc/>
        public event EventHandler<DataReceivedFromClientEventArgs> ReceiveTimeout;

        /// <inheritdoc/>
        public event EventHandler<DataReceivedFromClientEventArgs> FirstFrameReceived;

        /// <inheritdoc/>
        public event EventHandler<DataReceivedFromClientEventArgs> FirstFrameReceivedUnbuffered;

        /// <inheritdoc/>
        public event EventHandler<J1939Message> J1939MsgRcv;

        /// <inheritdoc/>
        public event EventHandler<J1939Message> J1939MsgRcvUnbuffered;

        /// <inheritdoc/>
        public event EventHandler<DataReceivedFromClientEventArgs> SequenceNumberWrong;

        /// <inheritdoc/>
        public event EventHandler<DataReceivedFromClientEventArgs> SequenceNumberWrongUnbuffered;

        /// <summary>
        /// Registering ProcessBufferedEvent under the IIsoTpOverJ1939 type is what lets queued
        /// events come back here; that same type is stamped as SenderType on every BufferedEvent
        /// this class creates.
        /// </summary>
        public IsoTpOverJ1939(IJ1939ClientInternal j1939client,
            IJ1939NetworkManagerInternal j1939NetworkManager,
            ILogger logger,
            IIsoTpConfiguration isoTpConfiguration,
            IInterFrameDelayProvider interFrameDelayProvider,
            IMultiPartMessageFactory multiPartMessageFactory,
            IExternalEventBufferService externalEventBufferService)
        {
            this.logger = logger;
            this.externalEventBufferService = externalEventBufferService;
            externalEventBufferService.RegisterProcessingAction(typeof(IIsoTpOverJ1939), ProcessBufferedEvent);
            this.j1939NetworkManager = j1939NetworkManager;
            this.j1939client = j1939client;
            j1939client.J1939MsgRcvUnbuffered += J1939clientJ1939MsgRcv;
            this.isoTpConfiguration = isoTpConfiguration;
            this.interFrameDelayProvider = interFrameDelayProvider;
            this.multiPartMessageFactory = multiPartMessageFactory;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Each pending transfer is disposed and detached from MessageTimeout before its
            // dictionary is cleared.
            foreach (IMultiPartMessageToSend item in messagesToSend.Values)
            {
                item.Dispose();
                item.Timeout -= MessageTimeout;
            }

            messagesToSend.Clear();
            foreach (IMultiPartMessageToReceive item in messagesToReceive.Values)
            {
                item.Dispose();
                item.Timeout -= MessageTimeout;
            }

            messagesToReceive.Clear();
            externalEventBufferService.UnregisterAction(typeof(IIsoTpOverJ1939));
        }

        public async Task<SendStatus> SendMessageAsync(J1939Message message)
        {
            // 4095 is the largest value of the 12-bit length a first frame carries, which
            // FirstFrameReceived decodes as the low nibble of byte 0 followed by byte 1.
            if (message.Data.Length > 4095)
            {
                throw new ArgumentException("Message to big!");
            }

            // A payload of 8 bytes or more does not fit beside the one-byte single-frame header in
            // an 8-byte frame, so it is segmented.
            if (message.Data.Length > 7)
            {
                // Create multi part message to send
                IMultiPartMessageToSend sendMessage =
                    multiPartMessageFactory.CreateMultiPartMessageToSend(new J1939AddressInformation(message));
                sendMessage.Timeout += MessageTimeout;

                J1939Message frame = sendMessage.StartSending(message);
                // The transfer is stored before the first frame goes out, so a flow control reply
                // arriving right after finds it; TryAdd leaves an existing entry with the same
                // address information in place.
                messagesToSend.TryAdd(sendMessage.MessageAddressInformation, sendMessage);

                await j1939client.SendMessageAsync(frame).ConfigureAwait(false);
                // Resolves when flow control handling sets a status (Complete, ErrorOverflow or
                // ErrorUnknownFlowStatus) or when the transfer times out.
                return await sendMessage.WaitForCompleteAsync().ConfigureAwait(false);
            }

            List<byte> newData = new List<byte>();
            // In the single-frame header the upper nibble is 0 and the lower nibble is the length;
            // a 5-byte payload becomes 0x05 followed by the 5 bytes, 6 bytes in all.
            newData.Add((byte)(0x00 | ((byte)((int)message.Data.Length & 0x0F))));
            newData.AddRange(message.Data);

            J1939Message jMessage = new J1939Message()
            {
                Data = newData.ToArray(),
                Identifier = message.Identifier,
                IsDataPadded = message.IsDataPadded,
                Timestamp = message.Timestamp
            };

            await j1939client.SendMessageAsync(jMessage).ConfigureAwait(false);

            // Single frames need no flow control, so the result is Complete as soon as the client
            // send finishes.
            return SendStatus.Complete;
        }

        #endregion

        #region Privates

        /// <summary>
        /// Multiplier applied to STmin before it is handed to SetInterFrameDelay; 12 becomes 12000.
        /// </summary>
        private const int MILLI_TO_MICRO_SEC_FACTOR = 1000;
        private const string TAG = "ISO-TP";

        private Util.IExternalEventBufferService externalEventBufferService;
        private IInterFrameDelayProvider interFrameDelayProvider;
        private IIsoTpConfiguration isoTpConfiguration;
        private IJ1939ClientInternal j1939client;
        private IJ1939NetworkManagerInternal j1939NetworkManager;
        private ILogger logger;
        /// <summary>
        /// Transfers being received, keyed by the address information built from their first frame;
        /// consecutive frames look up the same key.
        /// </summary>
        private ConcurrentDictionary<J1939AddressInformation, IMultiPartMessageToReceive> messagesToReceive =
            new ConcurrentDictionary<J1939AddressInformation, IMultiPartMessageToReceive>();
        /// <summary>
        /// Transfers being sent and waiting for flow control, keyed by the address information of
        /// the outgoing message.
        /// </summary>
        private ConcurrentDictionary<J1939AddressInformation, IMultiPartMessageToSend> messagesToSend =
            new ConcurrentDictionary<J1939AddressInformation, IMultiPartMessageToSend>();
        private IMultiPartMessageFactory multiPartMessageFactory;

        /// <summary>
        /// Removes a finished, failed or timed-out transfer from the dictionary that matches its
        /// type, then disposes it and detaches MessageTimeout. TryRemove makes a second call for
        /// the same transfer do nothing, and a null argument matches neither branch.
        /// </summary>
        private void DeleteMessage(IMultiPartMessageBase messageToDelete)
        {
            if (messageToDelete is IMultiPartMessageToReceive)
            {
                IMultiPartMessageToReceive message;
                if (messagesToReceive.TryRemove(messageToDelete.MessageAddressInformation, out message))
                {
                    message.Dispose();
                    message.Timeout -= MessageTimeout;
                }
            }
            else if (messageToDelete is IMultiPartMessageToSend)
            {
                IMultiPartMessageToSend message;
                if (messagesToSend.TryRemove(messageToDelete.MessageAddressInformation, out message))
                {
                    message.Dispose();
                    message.Timeout -= MessageTimeout;
                }
            }
        }

        /// <summary>
        /// This handler is async void, so the surrounding try/catch is the only place where
        /// failures from the frame processors are seen; without it an exception would escape the
        /// event invocation. An empty data array makes Data[0] throw, and that ends up in the same
        /// log entry.
        /// </summary>
        private async void J1939clientJ1939MsgRcv(object sender, J1939MessageRcvEventArgs e)
        {
            logger.Debug(TAG, $"Get ISO-TP message. {e}", LoggerType.File);
            try
            {
            // Only frames on PGN 0xDA00 addressed to this client's address or to the global
            // address 0xFF are handled; every other frame is ignored without logging.
            if (e.Message.Pgn == 0xDA00)
            {
                if (e.Message.Dest == j1939NetworkManager.ClientInfo.Address || e.Message.Dest == 0xFF)
                {
                    // The upper nibble of byte 0 selects the frame kind: 0x0 single, 0x1 first,
                    // 0x2 consecutive, 0x3 flow control.
                    var frameType = (byte)(e.Message.Data[0] & 0xF0);
                    switch (frameType)
                    {
                        case 0x10:
                            // First frame
                            await ProcessFirstFrameAsync(e.Message).ConfigureAwait(false);
                            break;
                        case 0x20:
                            // Consecutive frame
                            await ProcessConsecutiveFrameAsync(e.Message).ConfigureAwait(false);
                            break;
                        case 0x30:
                            // Control frame
                            await ProcessControlFrameAsync(e.Message).ConfigureAwait(false);
                            break;
                        case 0x00:
                            // No SegFrame
                            var messageSize = (byte)(e.Message.Data[0] & 0x0F);
                            // The length nibble can be as high as 15, but an 8-byte frame holds at
                            // most 7 data bytes after the header; for example, nibble 9 in an
                            // 8-byte frame gives 9 > 7, so the frame is logged and dropped.
                            if (messageSize > e.Message.Data.Length - 1)
                            {
                                logger.Error(TAG, "Get ISO-TP single frame with invalid length " + messageSize +
                                    ". " + GetHashCode() + "\n" + e, LoggerType.File);
                                break;
                            }

                            J1939Message newMessage = new J1939Message()
                            {
                                Data = new byte[messageSize],
                                Identifier = e.Message.Identifier,
                                IsDataPadded = e.Message.IsDataPadded,
                                Timestamp = e.Message.Timestamp
                            };
                            // Copies the payload that follows the header byte and drops any
                            // padding past messageSize.
                            Buffer.BlockCopy(e.Message.Data, 1, newMessage.Data, 0, messageSize);
                            J1939MsgRcvHandler(newMessage);
                            break;
                        default:
                            logger.Error(TAG, "Get unknown ISO-TP message. " + GetHashCode() + "\n" + e,
                                LoggerType.File);
                            break;
                    }
                }
            }
            }
            catch (Exception ex)
            {
                logger.Error(TAG, "Failed to process ISO-TP message. " + GetHashCode() + "\n" + ex, LoggerType.File);
            }
        }

        /// <summary>
        /// Queues the message for the buffered J1939MsgRcv event, then raises J1939MsgRcvUnbuffered
        /// synchronously; ProcessBufferedEvent recognises the queued event by its J1939Message
        /// payload.
        /// </summary>
        private void J1939MsgRcvHandler(J1939Message message)
        {
            BufferedEvent newBufferedEvent = new BufferedEvent
            {
                AdditionalEventInfo = nameof(J1939MsgRcv),
                EventArgObject = message,
                SenderType = typeof (IIsoTpOverJ1939)
            };
            externalEventBufferService.ProvideBufferedEvent(newBufferedEvent);

            J1939MsgRcvUnbuffered?.Invoke(this, message);
        }

        /// <summary>
        /// Shared timeout handler for both transfer kinds. A receive timeout raises ReceiveTimeout
        /// directly, not through the buffer, with the data gathered so far; the transfer is then
        /// removed whatever its kind.
        /// </summary>
        private void MessageTimeout(object sender, EventArgs e)
        {
            if (sender is IMultiPartMessageToReceive)
            {
                var message = (IMultiPartMessageToReceive) sender;
                ReceiveTimeout?.Invoke(this, new DataReceivedFromClientEventArgs(message.GetJ1939Message()));
            }

            DeleteMessage(sender as IMultiPartMessageBase);
        }

        /// <summary>
        /// Called by the external event buffer service for events queued with this sender type. A
        /// J1939Message payload means J1939MsgRcv. Event args mean SequenceNumberWrong when
        /// AdditionalEventInfo names it, and FirstFrameReceived for any other value.
        /// </summary>
        private void ProcessBufferedEvent(BufferedEvent bufferedEvent)
        {
            if (bufferedEvent.EventArgObject is J1939Message)
                J1939MsgRcv?.Invoke(this, (J1939Message) bufferedEvent.EventArgObject);
            else if (bufferedEvent.EventArgObject is DataReceivedFromClientEventArgs)
            {
                if (bufferedEvent.AdditionalEventInfo == nameof(SequenceNumberWrong))
                    SequenceNumberWrong?.Invoke(this, (DataReceivedFromClientEventArgs) bufferedEvent.EventArgObject);
                else
                    FirstFrameReceived?.Invoke(this, (DataReceivedFromClientEventArgs) bufferedEvent.EventArgObject);
            }
        }

        /// <summary>
        /// Consecutive frames with no matching transfer are ignored, for example after a timeout or
        /// a sequence error has removed it.
        /// </summary>
        private async Task ProcessConsecutiveFrameAsync(J1939Message msg)
        {
            var addressInformation = new J1939AddressInformation(msg);
            if (messagesToReceive.ContainsKey(addressInformation))
            {
                IMultiPartMessageToReceive messageToReceive = messagesToReceive[addressInformation];
                try
                {
                    ConsecutiveResult consecutiveResult;
                    J1939Message controlMessage = messageToReceive.ConsecutiveFrameReceived(msg, out consecutiveResult);
                    if (consecutiveResult == ConsecutiveResult.DataComplete)
                    {
                        J1939MsgRcvHandler(messageToReceive.GetJ1939Message());
                        DeleteMessage(messageToReceive);
                    }
                    else
                    {
                        // A control message comes back only when a block of FcBlockSize frames has
                        // been filled; sending it gives the peer its next clear-to-send.
                        if (controlMessage != null)
                        {
                            await j1939client.SendMessageAsync(controlMessage);
                        }
                    }
                }
                catch (ZenvabexUdsTransportException e)
                {
                    // A sequence error aborts the whole transfer. Both SequenceNumberWrong events
                    // carry the partial data, and the transfer is removed, so later frames with
                    // this key are ignored until a new first frame arrives.
                    logger.Error(e.ToString(), LoggerType.File);
                    var data = new DataReceivedFromClientEventArgs(messageToReceive.GetJ1939Message());
                    BufferedEvent newBufferedEvent = new BufferedEvent
                    {
                        AdditionalEventInfo = nameof(SequenceNumberWrong),
                        EventArgObject = data,
                        SenderType = typeof (IIsoTpOverJ1939)
                    };
                    externalEventBufferService.ProvideBufferedEvent(newBufferedEvent);

                    SequenceNumberWrongUnbuffered?.Invoke(this, data);
                    DeleteMessage(messageToReceive);
                }
            }
        }

        /// <summary>
        /// Flow control frames answer one of the pending sends; the lookup key is built from the
        /// frame's Dest, Src and Pgn, in that order.
        /// </summary>
        private async Task ProcessControlFrameAsync(J1939Message msg)
        {
            var addressInformation = new J1939AddressInformation(msg.Dest, msg.Src, msg.Pgn);
            if (messagesToSend.ContainsKey(addressInformation))
            {
                IMultiPartMessageToSend messageToSend = messagesToSend[addressInformation];
                // The flow status is the low nibble of byte 0: 0 clear to send, 1 wait, 2
                // overflow; any other value aborts the send.
                int flowStatus = msg.Data[0] & 0xF;
                switch (flowStatus)
                {
                    case 0:
                        logger.Debug(TAG, "Get flow status CTS.", LoggerType.File);
                        // On CTS the next block is built from the peer's block size and STmin and
                        // sent. It is then reported, so the send object either restarts its
                        // timeout or completes with Complete; the last block also removes the
                        // transfer.
                        MessageBlockToSend blockToSend = messageToSend.CtsReceived(msg);
                        await SendBlockAsync(blockToSend).ConfigureAwait(false);
                        messageToSend.MessageBlockIsSend(blockToSend);
                        if (blockToSend.LastBlock)
                        {
                            DeleteMessage(messageToSend);
                        }

                        break;
                    case 2:
                        logger.Warn(TAG, "ECU Overflow while send data. Request canceled.", LoggerType.File);
                        messageToSend.SetSendStatus(SendStatus.ErrorOverflow);
                        DeleteMessage(messageToSend);
                        break;
                    case 1:
                        logger.Debug(TAG,
                            "Get flow status WAIT. Reset p2 timeout of the request to extend timeout and don't send any data.",
                            LoggerType.File);
                        // WAIT only restarts a running timeout; no frames are sent until a later
                        // CTS arrives.
                        messageToSend.WaitReceived();
                        break;
                    default:
                        logger.Error(TAG,
                            "Unknown flow status " + (msg.Data[0] & 0xF) + " in flow control frame. Request canceled.",
                            LoggerType.File);
                        messageToSend.SetSendStatus(SendStatus.ErrorUnknownFlowStatus);
                        DeleteMessage(messageToSend);
                        break;
                }
            }
        }

        /// <summary>
        /// Each first frame starts a fresh receive transfer, which parses the 12-bit length, keeps
        /// the first 6 payload bytes and returns the clear-to-send reply. If a transfer with the
        /// same key already exists, TryAdd leaves the earlier one in the dictionary.
        /// </summary>
        private async Task ProcessFirstFrameAsync(J1939Message msg)
        {
            var addressInformation = new J1939AddressInformation(msg);
            IMultiPartMessageToReceive messageToReceive =
                multiPartMessageFactory.CreateMultiPartMessageToReceive(addressInformation);
            J1939Message controlMessage = messageToReceive.FirstFrameReceived(msg);

            logger.Debug(TAG, "Get first frame with a payload length " + messageToReceive.Length, LoggerType.File);

            messageToReceive.Timeout += MessageTimeout;
            messagesToReceive.TryAdd(messageToReceive.MessageAddressInformation, messageToReceive);
            // The reply goes out before FirstFrameReceived is raised, so the peer can start its
            // consecutive frames without waiting on subscribers.
            await j1939client.SendMessageAsync(controlMessage);

            // The event args wrap the partial message, which at this point holds only the
            // first-frame bytes.
            var args = new DataReceivedFromClientEventArgs(messageToReceive.GetJ1939Message());
            BufferedEvent newBufferedEvent = new BufferedEvent
            {
                AdditionalEventInfo = nameof(FirstFrameReceived),
                EventArgObject = args,
                SenderType = typeof (IIsoTpOverJ1939)
            };
            externalEventBufferService.ProvideBufferedEvent(newBufferedEvent);
            FirstFrameReceivedUnbuffered?.Invoke(this, args);
        }

        /// <summary>
        /// Sends every frame of one block back to back, paced by the inter-frame delay. Unless
        /// IgnoreSTmin is set, a non-zero STmin gets 2 added and is passed on multiplied by 1000,
        /// so StMin 10 becomes 12000. The delay is set back to 0 afterwards, so later frames,
        /// single frames included, go out unpaced.
        /// </summary>
        private async Task SendBlockAsync(MessageBlockToSend blockToSend)
        {
            if (!isoTpConfiguration.IgnoreSTmin && blockToSend.StMin > 0)
            {
                var stMin = blockToSend.StMin + 2; //To catch some jitter
                interFrameDelayProvider.SetInterFrameDelay((uint)(stMin * MILLI_TO_MICRO_SEC_FACTOR));
            }

            foreach (J1939Message message in blockToSend.Messages)
            {
                await j1939client.SendMessageAsync(message).ConfigureAwait(false);
            }

            interFrameDelayProvider.SetInterFrameDelay(0);
        }

        #endregion
    }
}
