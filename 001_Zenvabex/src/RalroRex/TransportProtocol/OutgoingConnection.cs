/*
 * Sends one multi-packet J1939 message to a single destination as the transmitting side of a
 * transport-protocol connection. RequestToSendAsync sends the request to send and then waits until
 * the connection closes. Received clear-to-send, end-of-message-acknowledge and abort messages
 * drive the state field, and SendNextPacketAsync sends a window of data packets. Two one-shot
 * timers abort the transfer when the remote side goes silent. Close is the only thing that
 * completes the result task and the only way into the CLOSED state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.Exceptions.J1939;
using RalroRex.TransportProtocol.Messages;
using Nito.AsyncEx;
using static Zenvabex.Properties.Resource;
using Timer = System.Timers.Timer;

namespace RalroRex.TransportProtocol
{
    public class OutgoingConnection : ConnectionBase, IOutgoingConnection
    {
        public const byte DEFAULT_PACKETS_SEND_BEFORE_CTS = 0xFF;
        private static readonly TimeSpan CLEAR_TO_SEND_TIMEOUT_TIME = TimeSpan.FromMilliseconds(1250);
        private static readonly TimeSpan HOLD_CONNECTION_OPEN_TIMEOUT_TIME = TimeSpan.FromMilliseconds(1050);
        private readonly byte maxPacketCountPerCts;
        /// <summary>
        /// The last sequence number of the window granted by the current clear to send. For
        /// example, granting 4 packets from 3 gives 6.
        /// </summary>
        private byte awaitClearToSendAfterSequenceNumber;
        private Timer clearToSendTimeout;
        private AsyncLock ctsLock;
        private Timer holdConnectionOpenTimeout;
        private State state = State.INITIAL;
        private byte totalNumberOfPackets;

        private TaskCompletionSource<J1939MessageSentResult> taskCompletionSource;
        /// <summary>
        /// Packets are numbered from 1 and only ever sent in order.
        /// </summary>
        private byte nextSequenceNumber = 1;

        public OutgoingConnection(ILogger logger, IJ1939BaseClient client, IClientAddressLookup addressLookup, J1939Name destinationName, byte maxPacketCountPerCts, IJ1939NetworkManager j1939NetworkManager)
            : base(logger, client, addressLookup, destinationName, j1939NetworkManager)
        {
            // Zero is rejected here because this value goes into the request to send as the
            // largest window the remote side may grant.
            if (maxPacketCountPerCts == 0)
            {
                throw new ArgumentException("Value has to be greater than 0", nameof(maxPacketCountPerCts));
            }

            // Completed only by Close, with a result carrying the abort reason when there is one.
            // The awaiting sender resumes on its own, so Dispose, called under the registry's lock,
            // never runs the sender's closing of this connection inline.
            taskCompletionSource = new TaskCompletionSource<J1939MessageSentResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            ctsLock = new AsyncLock();
            this.maxPacketCountPerCts = maxPacketCountPerCts;
            // With AutoReset off, each Start gives at most one Elapsed, and Stop disarms it. The
            // same holds for the hold-open timer below.
            clearToSendTimeout = new Timer(CLEAR_TO_SEND_TIMEOUT_TIME.TotalMilliseconds);
            clearToSendTimeout.AutoReset = false;
            clearToSendTimeout.Enabled = true;
            clearToSendTimeout.Stop();
            clearToSendTimeout.Elapsed += ClearToSendTimeoutElapsed;
            holdConnectionOpenTimeout = new Timer(HOLD_CONNECTION_OPEN_TIMEOUT_TIME.TotalMilliseconds);
            holdConnectionOpenTimeout.AutoReset = false;
            holdConnectionOpenTimeout.Enabled = true;
            holdConnectionOpenTimeout.Stop();
            holdConnectionOpenTimeout.Elapsed += HoldConnectionOpenTimeoutElapsed;
        }

        public async Task ClearToSendReceivedAsync(J1939Message message)
        {
            // Immediately stop timers once message is received. They are restarted depending on the content of the
            // clear to send message.
            holdConnectionOpenTimeout.Stop();
            clearToSendTimeout.Stop();
            // Holds the lock only while the state checks and window updates run. The packets
            // themselves are sent after the lock is released.
            using (await ctsLock.LockAsync().ConfigureAwait(false))
            {
                Log($"Received {ConnectionManagement.ControlByte.CLEAR_TO_SEND} {message}");
                // ThrowInvalidState always throws, so nothing below runs when no request has been
                // sent yet.
                if (state == State.INITIAL)
                {
                    ThrowInvalidState($"{ConnectionManagement.ControlByte.REQUEST_TO_SEND} packet has not been sent when a clear to send packet was received.", State.REQUESTING_TO_SEND, State.SENDING, State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE);
                }
                else if (state == State.CLOSED)
                {
                    // A clear to send that arrives after the connection has closed is dropped
                    // without a reply.
                    return;
                }
                else if (state == State.SENDING)
                {
                    Log("Connection Abort with reason: CTS messages received when data transfer is in progress");
                    await SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason.UNEXPECTED_CTS).ConfigureAwait(false);
                    Close(ConnectionManagement.ConnectionAbortReason.UNEXPECTED_CTS);
                    return;
                }

                ClearToSendMessage response = new ClearToSendMessage();
                response.Read(message.Data);
                // A zero-packet clear to send pauses the transfer. The hold-open timer then aborts
                // it unless a further clear to send arrives within 1050 ms.
                if (response.NumberOfPacketsToSend == 0)
                {
                    // do not continue sending. Continue receive cycle.
                    holdConnectionOpenTimeout.Start();
                    return;
                }

                // With 10 packets in total and packet 6 last sent (nextSequenceNumber is 7), a
                // request for 9 is rejected, while a request for 8 or for any earlier packet is
                // allowed.
                if (response.NextPacketSequenceNumber > totalNumberOfPackets || response.NextPacketSequenceNumber > nextSequenceNumber + 1)
                {
                    Log("Connection Abort with reason: Remote requests too many packets or a packet not sent or to-be-sent yet");
                    await SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason.UNEXPECTED_DATA_TRANSFER_PACKET).ConfigureAwait(false);
                    Close(ConnectionManagement.ConnectionAbortReason.UNEXPECTED_DATA_TRANSFER_PACKET);
                    return;
                }

                nextSequenceNumber = response.NextPacketSequenceNumber;
                // The remote side may ask for at most the packets that remain. With a total of 10
                // and a start at 3, that is 10 − 3 + 1 = 8, so a request for 9 aborts.
                if (response.NumberOfPacketsToSend > (totalNumberOfPackets - nextSequenceNumber + 1))
                {
                    Log("Connection Abort with reason: Remote requests too many packets");
                    await SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason.OTHER).ConfigureAwait(false);
                    Close(ConnectionManagement.ConnectionAbortReason.OTHER);
                    return;
                }

                // For example, a start at 3 with 4 packets gives 6. The sending loop hands control
                // back to the remote side after packet 6.
                awaitClearToSendAfterSequenceNumber = (byte)(nextSequenceNumber + response.NumberOfPacketsToSend - 1);
                state = State.SENDING;
            }

            // Runs after the lock is released. A pause state or a close set by other handlers
            // stops the loop at its next check.
            await SendNextPacketAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Closes with the reason from the remote side and sends no abort back, so a sender still
        /// waiting gets that reason as its result.
        /// </summary>
        public void ConnectionAbortReceived(J1939Message message)
        {
            Log($"Received {ConnectionManagement.ControlByte.CONNECTION_ABORT} {message}");
            if (state == State.CLOSED)
            {
                return;
            }

            var abortMessage = new ConnectionAbortMessage();
            abortMessage.Read(message.Data);
            Close(abortMessage.AbortReason);
        }

        public async Task EndOfMessageAcknowledgeReceivedAsync(J1939Message message)
        {
            // Only the clear-to-send timer is stopped here. That timer is the one armed while the
            // last packet waits for its acknowledgement.
            clearToSendTimeout.Stop();
            Log($"Received {ConnectionManagement.ControlByte.END_OF_MESSAGE_ACKNOWLEDGE} {message}");
            if (state == State.CLOSED)
            {
                return;
            }

            if (state != State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE)
            {
                ThrowInvalidState($"Did not expect to receive a {ConnectionManagement.ControlByte.END_OF_MESSAGE_ACKNOWLEDGE}.", State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE);
            }

            EndOfMessageAcknowledgeMessage endOfMessageAcknowledgeMessage = new EndOfMessageAcknowledgeMessage();
            endOfMessageAcknowledgeMessage.Read(message.Data);
            // The acknowledgement must repeat the byte length and the packet count that were sent.
            // If either differs, the transfer is aborted rather than reported as successful.
            if (endOfMessageAcknowledgeMessage.TotalMessageLength != Payload.Length || endOfMessageAcknowledgeMessage.TotalNumberOfPackets != totalNumberOfPackets)
            {
                Log("Connection Abort with reason: NACK received");
                await SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason.OTHER).ConfigureAwait(false);
                Close(ConnectionManagement.ConnectionAbortReason.OTHER);
                return;
            }

            // No abort reason is given, so the waiting sender receives a success result.
            Close();
        }

        public async Task<J1939MessageSentResult> RequestToSendAsync(J1939Message message)
        {
            // A connection carries exactly one message, and any call made after the first one
            // throws.
            if (state != State.INITIAL)
            {
                ThrowInvalidState("Invalid state when requesting to send.", State.INITIAL);
            }

            // The state is set before the request goes out, so a clear to send that comes back
            // quickly passes the state checks.
            state = State.REQUESTING_TO_SEND;
            Payload = new DataUnit(message);
            var rts = new RequestToSendMessage(J1939NetworkManager.ClientInfo.Address, DestinationAddress, Payload.Pgn, Payload.Length, maxPacketCountPerCts);
            // The packet count comes from the request-to-send message built here, so the later
            // window and acknowledgement checks compare against the same figure that was
            // announced.
            totalNumberOfPackets = rts.TotalNumberOfPackets;
            Log($"Sending {ConnectionManagement.ControlByte.REQUEST_TO_SEND} {rts}");
            // Arms the wait for the first clear to send before the request is sent.
            clearToSendTimeout.Start();
            await SendMessageAsync(rts).ConfigureAwait(false);

            // wait for either close or cts.
            return await SendCompleteAsync();
        }

        private Task<J1939MessageSentResult> SendCompleteAsync()
        {
            // provide task that is not resolved until termination of connection
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// An abort is sent only if the transfer is still open; a sender still awaiting the result
        /// then gets that abort.
        /// </summary>
        protected override async void Dispose(bool disposeAll)
        {
            // Stopped before the abort is awaited, so no timeout fires once Dispose has returned.
            holdConnectionOpenTimeout.Stop();
            clearToSendTimeout.Stop();
            if (state != State.CLOSED)
            {
                await SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason.OTHER).ConfigureAwait(false);
            }

            Close(ConnectionManagement.ConnectionAbortReason.OTHER);
            holdConnectionOpenTimeout.Elapsed -= HoldConnectionOpenTimeoutElapsed;
            holdConnectionOpenTimeout.Dispose();
            clearToSendTimeout.Elapsed -= ClearToSendTimeoutElapsed;
            clearToSendTimeout.Dispose();
        }

        /// <summary>
        /// Handles the case where no clear to send or acknowledgement arrives within 1250 ms of a
        /// request to send, the end of a window, or the last packet.
        /// </summary>
        private async void ClearToSendTimeoutElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Log($"Timeout: Client holds the connection for more then {HOLD_CONNECTION_OPEN_TIMEOUT_TIME.TotalMilliseconds} ms open.");
            await SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason.TIMEOUT).ConfigureAwait(false);
            Close(ConnectionManagement.ConnectionAbortReason.TIMEOUT);
        }

        /// <summary>
        /// The state is set before the timers are stopped, so a handler already running sees CLOSED
        /// at its next check. Because TrySetResult is used, only the first close sets the sender's
        /// result, and any later calls leave that result in place.
        /// </summary>
        private void Close(ConnectionManagement.ConnectionAbortReason? abortReason = null)
        {
            state = State.CLOSED;
            holdConnectionOpenTimeout.Stop();
            clearToSendTimeout.Stop();
            if (abortReason.HasValue)
            {
                taskCompletionSource.TrySetResult(new J1939MessageSentResult(abortReason.Value));
            }
            else
            {
                taskCompletionSource.TrySetResult(new J1939MessageSentResult());
            }
        }

        /// <summary>
        /// Armed only after a clear to send with zero packets, and stopped when the next clear to
        /// send arrives.
        /// </summary>
        private async void HoldConnectionOpenTimeoutElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Log($"Timeout: Clear to send message more then {CLEAR_TO_SEND_TIMEOUT_TIME.TotalMilliseconds} ms too late");
            await SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason.TIMEOUT).ConfigureAwait(false);
            Close(ConnectionManagement.ConnectionAbortReason.TIMEOUT);
        }

        private async Task SendNextPacketAsync()
        {
            while (state == State.SENDING)
            {
                var packet = DataTransferMessage.PacketFromBuffer(J1939NetworkManager.ClientInfo.Address, DestinationAddress, nextSequenceNumber, Payload.Data);
                Log($"Sending packet {nextSequenceNumber} {packet}");
                // The pause state and the timer are set before the packet is awaited, so a clear
                // to send or acknowledgement that comes in during the send is accepted rather than
                // treated as unexpected.
                if (nextSequenceNumber == totalNumberOfPackets)
                {
                    state = State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE;
                    clearToSendTimeout.Start();
                }
                else if (nextSequenceNumber == awaitClearToSendAfterSequenceNumber)
                {
                    state = State.REQUESTING_TO_SEND;
                    clearToSendTimeout.Start();
                }

                await SendMessageAsync(packet).ConfigureAwait(false);
                // Incremented after every send. When a window ends, this value is the next packet
                // number, which is what the check that allows nextSequenceNumber + 1 relies on.
                ++nextSequenceNumber;
            }
        }

        /// <summary>
        /// With alternates, the expected-state text lists them first, for example "SENDING,
        /// WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE or REQUESTING_TO_SEND".
        /// </summary>
        private void ThrowInvalidState(string message, State expectedState, params State[] alternateExpectedStates)
        {
            string expectedStateMessage;
            if (alternateExpectedStates.Length == 0)
            {
                expectedStateMessage = expectedState.ToString();
            }
            else
            {
                expectedStateMessage = $"{string.Join(", ", alternateExpectedStates)} or {expectedState}";
            }

            string errorMessage = string.Format(ErrorJ1939InvalidStateOutgoingConnection, message, expectedStateMessage, state);
            const string errorKey = nameof(ErrorJ1939InvalidStateOutgoingConnection);
            throw new RalroRexException(errorMessage, errorKey, new List<object> { message, expectedStateMessage, state });
        }

        /// <summary>
        /// The state moves from INITIAL to REQUESTING_TO_SEND, then to SENDING. It goes back to
        /// REQUESTING_TO_SEND between windows and to WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE after
        /// the last packet. Any state can move to CLOSED.
        /// </summary>
        private enum State
        {
            INITIAL,
            REQUESTING_TO_SEND,
            SENDING,
            WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE,
            CLOSED
        }
    }
}
