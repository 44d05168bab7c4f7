/*
 * Receives one multi-packet J1939 transport message from a single peer and hands it on whole. A
 * request-to-send moves the connection from INITIAL to WAITING_FOR_DATA, sizes a payload buffer
 * and answers with a clear-to-send. Each data packet is checked for sequence order and copied at a
 * 7-byte offset, and a further clear-to-send goes out whenever a window of packets is done. After
 * the last packet an end-of-message acknowledgement is sent and CompletelyReceived fires; bad
 * input, a peer abort or a timer expiry instead fire ConnectionAborted. Once past INITIAL, further
 * request-to-send messages are ignored, and data is taken only while WAITING_FOR_DATA.
 */
using DalroDex;
using static RalroRex.TransportProtocol.ConnectionManagement;
using RalroRex.TransportProtocol.Messages;
using System;
using System.Timers;

namespace RalroRex.TransportProtocol
{
    /// <summary>
    /// Handles an incoming transport protocol connection for a single message
    /// </summary>
    public class IncomingConnection : ConnectionBase
    {
        #region Public Events

        /// <summary>
        /// Occurs when [completely received].
        /// </summary>
        public event EventHandler<J1939Message> CompletelyReceived;

        /// <summary>
        /// Occurs when [connection aborted].
        /// </summary>
        public event EventHandler<AbortEventArgs> ConnectionAborted;

        #endregion Public Events

        #region Private Fields

        /// <summary>
        /// Allowed gap between packets inside a window; armed after each packet that neither ends
        /// the message nor closes a window.
        /// </summary>
        private readonly TimeSpan DATA_PACKAGE_TIMEOUT_TIME = TimeSpan.FromMilliseconds(750);
        /// <summary>
        /// Allowed wait after each clear-to-send until the first packet of that window arrives.
        /// </summary>
        private readonly TimeSpan FIRST_DATA_PACKAGE_TIMEOUT_TIME = TimeSpan.FromMilliseconds(1250);
        private Timer dataPackageTimeout;
        private Timer firstDataPackageTimeout;

        public IncomingConnection(ILogger logger, IJ1939Client client, IClientAddressLookup addressLookup, J1939Name destinationName, byte acceptedPacketCountPerCts) : base(logger, client, addressLookup, destinationName)
        {
            // The value caps every window, so zero would make each clear-to-send ask for no
            // packets.
            if (acceptedPacketCountPerCts == 0)
            {
                throw new ArgumentException("Value has to be greater than 0", nameof(acceptedPacketCountPerCts));
            }
            this.acceptedPacketCountPerCts = acceptedPacketCountPerCts;

            firstDataPackageTimeout = new Timer(FIRST_DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds);
            firstDataPackageTimeout.AutoReset = false;
            firstDataPackageTimeout.Stop();
            firstDataPackageTimeout.Elapsed += FirstDataPackageTimeoutElapsed;

            dataPackageTimeout = new Timer(DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds);
            dataPackageTimeout.AutoReset = false;
            dataPackageTimeout.Stop();
            dataPackageTimeout.Elapsed += DataPackageTimeoutElapsed;
        }

        /// <summary>
        /// Number of clear-to-send messages sent so far; multiplied by the window size, it gives
        /// the sequence number that closes the current window.
        /// </summary>
        private byte ctsCount;
        /// <summary>
        /// Starts at 1 because the first clear-to-send names packet 1.
        /// </summary>
        private byte nextSequenceNumber = 1;
        /// <summary>
        /// Window size: packets requested per clear-to-send, fixed once per request-to-send.
        /// </summary>
        private byte sendClearToSendAfterSequenceNumber;
        private State state;
        private byte totalNumberOfPackets;
        private readonly byte acceptedPacketCountPerCts;

        /// <summary>
        /// Processes the abort message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ConnectionAbortReceived(J1939Message message)
        {
            // The abort is taken as is: nothing is sent back and the state is not checked, so it
            // also closes a connection still in INITIAL.
            var abortMsg = new ConnectionAbortMessage();
            abortMsg.Read(message.Data);
            Log($"Abort message received (Reason: {abortMsg.AbortReason}");
            AbortConnection(abortMsg.AbortReason.ToString());
        }

        /// <summary>
        /// Processes a data transfer message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void DataTransferMessageReceived(J1939Message message)
        {
            // Every packet, even one then ignored, ends the current wait; the branches below rearm
            // only the timer fitting the next expected packet.
            firstDataPackageTimeout.Stop();
            dataPackageTimeout.Stop();

            Log($"Received data transfer {message}");

            if (state != State.WAITING_FOR_DATA)
            {
                return;
            }

            var sequenceNumber = message.Data[0];

            if (sequenceNumber != nextSequenceNumber)
            {
                SendConnectionAbort(ConnectionAbortReason.BAD_SEQUENCE_NUMBER);
                AbortConnection(ConnectionAbortReason.BAD_SEQUENCE_NUMBER.ToString());
                return;
            }

            // Each packet carries 7 payload bytes after its sequence byte, so packet 3 lands at
            // offset 14.
            var payloadOffset = ((int)sequenceNumber - 1) * 7;
            // Trims padding in the last packet: for a 20-byte payload, packet 3 gives min(20 - 14,
            // 8 - 1) = 6 bytes.
            var length = Math.Min(Payload.Length - payloadOffset, message.Data.Length - 1);

            // A packet shorter than 8 bytes is rejected before anything is copied.
            if (message.Data.Length <= 7)
            {
                SendConnectionAbort(ConnectionAbortReason.OTHER);
                AbortConnection(ConnectionAbortReason.OTHER.ToString());
                return;
            }

            Array.Copy(message.Data, 1, Payload.Data, payloadOffset, length);

            // With 5 packets and a window of 2: packets 1 and 3 take the last branch, 2 and 4
            // equal 1*2 and 2*2 and trigger a new clear-to-send, and 5 completes.
            if (sequenceNumber == totalNumberOfPackets)
            {
                OnCompletelyReceived();
                return;
            }
            else if (sequenceNumber == ctsCount * sendClearToSendAfterSequenceNumber)
            {
                // The new clear-to-send names the packet after this one and bumps ctsCount, so the
                // next window ends at the next multiple of the window size; it arms the
                // first-packet timer instead of the data timer.
                SendClearToSend(Client.Address, DestinationAddress, Payload.Pgn, sendClearToSendAfterSequenceNumber, (byte)(nextSequenceNumber + 1));
                sequenceNumber = ++nextSequenceNumber;
            }
            else
            {
                sequenceNumber = ++nextSequenceNumber;
                dataPackageTimeout.Start();
            }
        }

        /// <summary>
        /// Disposing a connection not yet CLOSED, including one still in INITIAL, sends an abort to
        /// the peer before the timers are unhooked and disposed.
        /// </summary>
        public override void Dispose()
        {
            if (state != State.CLOSED)
            {
                SendConnectionAbort(ConnectionAbortReason.OTHER);
            }
            state = State.CLOSED;
            dataPackageTimeout.Elapsed -= DataPackageTimeoutElapsed;
            dataPackageTimeout.Dispose();

            firstDataPackageTimeout.Elapsed -= FirstDataPackageTimeoutElapsed;
            firstDataPackageTimeout.Dispose();
        }

        /// <summary>
        /// Processes a request to send message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void RequestToSendReceived(J1939Message message)
        {
            Log($"Received {ControlByte.REQUEST_TO_SEND} {message}");

            // Repeated request-to-send messages, and any after close, are logged and dropped.
            if (state != State.INITIAL)
            {
                return;
            }

            var rts = new RequestToSendMessage();
            rts.Read(message.Data);

            // The buffer is sized before validation, so it exists even when the checks below
            // abort.
            Payload = new DataUnit(new byte[rts.TotalMessageLength], rts.MessagePgn);
            totalNumberOfPackets = rts.TotalNumberOfPackets;

            // A zero length, packet count or per-CTS packet count aborts with OTHER.
            if ((rts.TotalMessageLength == 0) || (totalNumberOfPackets == 0) || (rts.NumberOfPacketsBeforeClearToSend == 0))
            {
                SendConnectionAbort(ConnectionAbortReason.OTHER);
                AbortConnection(ConnectionAbortReason.OTHER.ToString());
                return;
            }

            // 1785 is 255 packets of 7 bytes.
            if (rts.TotalMessageLength > 1785)
            {
                SendConnectionAbort(ConnectionAbortReason.MESSAGE_TOO_LARGE);
                AbortConnection(ConnectionAbortReason.MESSAGE_TOO_LARGE.ToString());
                return;
            }

            // (length + 6) / 7 rounds up: a 20-byte message needs 3 packets, so a request
            // announcing 4 is rejected.
            if (totalNumberOfPackets > (rts.TotalMessageLength + 6) / 7)
            {
                SendConnectionAbort(ConnectionAbortReason.OTHER);
                AbortConnection(ConnectionAbortReason.OTHER.ToString());
                return;
            }

            // The window is the smallest of the packet total, the sender's per-CTS limit and this
            // receiver's limit; 10 packets, sender limit 16 and accepted 4 give 4.
            var required = Math.Min(totalNumberOfPackets, rts.NumberOfPacketsBeforeClearToSend);
            if (acceptedPacketCountPerCts < required)
            {
                sendClearToSendAfterSequenceNumber = acceptedPacketCountPerCts;
            }
            else
            {
                sendClearToSendAfterSequenceNumber = required;
            }

            // The state changes before the clear-to-send goes out so the data it asks for is
            // accepted.
            state = State.WAITING_FOR_DATA;

            SendClearToSend(Client.Address, DestinationAddress, rts.MessagePgn, sendClearToSendAfterSequenceNumber, 1);
        }

        /// <summary>
        /// Aborts the connection.
        /// </summary>
        /// <param name="abortReason">The abort reason.</param>
        private void AbortConnection(string abortReason)
        {
            // Closing makes both receive methods ignore further data and requests; this method
            // does not notify the peer, so callers send the abort themselves where needed.
            state = State.CLOSED;
            dataPackageTimeout.Stop();
            firstDataPackageTimeout.Stop();
            ConnectionAborted?.Invoke(this, new AbortEventArgs(abortReason, DestinationAddress));
        }

        /// <summary>
        /// No SynchronizingObject is set, so Elapsed runs on a thread-pool thread, alongside the
        /// receive methods.
        /// </summary>
        private void DataPackageTimeoutElapsed(object sender, ElapsedEventArgs e)
        {
            Log($"Timeout: Data package {DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds} ms too late");

            SendConnectionAbort(ConnectionAbortReason.TIMEOUT);
            AbortConnection(ConnectionAbortReason.TIMEOUT.ToString());
        }

        private void FirstDataPackageTimeoutElapsed(object sender, ElapsedEventArgs e)
        {
            Log($"Timeout: First data package {FIRST_DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds} ms too late");

            SendConnectionAbort(ConnectionAbortReason.TIMEOUT);
            AbortConnection(ConnectionAbortReason.TIMEOUT.ToString());
        }

        private void OnCompletelyReceived()
        {
            // Acknowledges the PGN and full payload length to the sender before the event fires.
            var response = new EndOfMessageAcknowledgeMessage(Client.Address, DestinationAddress, Payload.Pgn, Payload.Length);
            SendMessage(response);
            state = State.CLOSED;

            if (CompletelyReceived != null)
            {
                // The message appears to come from the peer and to be addressed to this client,
                // with the reassembled buffer as data and local-time ticks as timestamp.
                CompletelyReceived(this, new J1939Message
                {
                    Data = Payload.Data,
                    Src = DestinationAddress,
                    Dest = Client.Address,
                    Pgn = Payload.Pgn,
                    Prio = 0,
                    Timestamp = DateTime.Now.Ticks,
                    ProcessingPriority = MessageProcessingPriority.HIGHEST_PRIO
                });
            }
        }

        /// <summary>
        /// Sends the clear to send.
        /// </summary>
        /// <param name="sourceAddress">The source address.</param>
        /// <param name="destinationAddress">The destination address.</param>
        /// <param name="messagePgn">The message PGN.</param>
        /// <param name="numberOfPacketsToSend">The number of packets to send.</param>
        /// <param name="nextPacketSequenceNumber">The next packet sequence number.</param>
        private void SendClearToSend(byte sourceAddress, byte destinationAddress, UInt16 messagePgn, byte numberOfPacketsToSend, byte nextPacketSequenceNumber)
        {
            var cts = new ClearToSendMessage(sourceAddress, destinationAddress, messagePgn, numberOfPacketsToSend, nextPacketSequenceNumber);
            ctsCount++;
            // Starting the timer before sending means a packet arriving right after the send finds
            // it running and stops it, rather than being followed by a late Start.
            firstDataPackageTimeout.Start();
            SendMessage(cts);
        }

        /// <summary>
        /// Moves only forward: INITIAL until a valid request-to-send, WAITING_FOR_DATA while
        /// packets arrive, CLOSED after completion, abort, timeout or disposal.
        /// </summary>
        private enum State
        {
            INITIAL,
            WAITING_FOR_DATA,
            CLOSED
        }

        #endregion Private Fields
    }
}
