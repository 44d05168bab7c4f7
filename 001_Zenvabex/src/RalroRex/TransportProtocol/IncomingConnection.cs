/*
 * Receives one multi-packet transfer from a remote node and rebuilds the payload. A
 * request-to-send opens it and sets the buffer and window size, then data frames are checked and
 * copied in by sequence number. A clear-to-send goes out at the start and after each full window,
 * and an end-of-message acknowledge goes out once the last packet arrives. Two one-shot timers
 * watch for a late first packet after each clear-to-send and for gaps between packets. The shared
 * state field moves from INITIAL to WAITING_FOR_DATA to CLOSED, and every abort or completion ends
 * in CLOSED.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using RalroRex.TransportProtocol.Messages;

namespace RalroRex.TransportProtocol
{
    /// <summary>
    /// Payload, DestinationAddress, Log and SendMessageAsync come from ConnectionBase; this class
    /// only drives the receive sequence.
    /// </summary>
    public class IncomingConnection : ConnectionBase, IIncomingConnection
    {
        /// <summary>
        /// Gap allowed between consecutive data frames inside one window; the timer is armed only
        /// after a frame that is not the last of its window.
        /// </summary>
        private static readonly TimeSpan DATA_PACKAGE_TIMEOUT_TIME = TimeSpan.FromMilliseconds( 750 );
        /// <summary>
        /// Longer wait used after each clear-to-send, covering the trip of the request and the
        /// sender's first packet of the window.
        /// </summary>
        private static readonly TimeSpan FIRST_DATA_PACKAGE_TIMEOUT_TIME = TimeSpan.FromMilliseconds( 1250 );
        /// <summary>
        /// Upper bound this receiver puts on the window it grants in each clear-to-send.
        /// </summary>
        private readonly byte acceptedPacketCountPerCts;

        /// <summary>
        /// Number of clear-to-send messages sent so far; multiplied by the window size to find the
        /// sequence number that ends the current window.
        /// </summary>
        private byte ctsCount;
        private Timer dataPackageTimeout;
        private Timer firstDataPackageTimeout;
        /// <summary>
        /// Sequence numbers start at 1; the next one that will be accepted.
        /// </summary>
        private byte nextSequenceNumber = 1;

        /// <summary>
        /// Window size granted in every clear-to-send, and the stride at which new clear-to-sends
        /// are due.
        /// </summary>
        private byte sendClearToSendAfterSequenceNumber;
        private State state;
        private byte totalNumberOfPackets;

        /// <summary>
        /// A window of zero is refused because no data could ever be requested with it.
        /// </summary>
        public IncomingConnection( ILogger logger, IJ1939BaseClient client, IClientAddressLookup addressLookup,
                                   J1939Name destinationName, byte acceptedPacketCountPerCts,
                                   IJ1939NetworkManager j1939NetworkManager )
            : base( logger, client, addressLookup, destinationName, j1939NetworkManager )
        {
            if ( acceptedPacketCountPerCts == 0 )
            {
                throw new ArgumentException( "Value has to be greater than 0", "acceptedPacketCountPerCts" );
            }

            this.acceptedPacketCountPerCts = acceptedPacketCountPerCts;

            // Both timers are one-shot (AutoReset false) and start stopped; their Elapsed handlers
            // are raised on a thread-pool thread.
            firstDataPackageTimeout = new Timer( FIRST_DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds );
            firstDataPackageTimeout.AutoReset = false;
            firstDataPackageTimeout.Stop();
            firstDataPackageTimeout.Elapsed += FirstDataPackageTimeoutElapsed;

            dataPackageTimeout = new Timer( DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds );
            dataPackageTimeout.AutoReset = false;
            dataPackageTimeout.Stop();
            dataPackageTimeout.Elapsed += DataPackageTimeoutElapsed;
        }

        public event EventHandler<AbortEventArgs> ConnectionAborted;
        public event EventHandler<J1939Message> CompletelyReceived;

        /// <summary>
        /// The peer ended the transfer, so the connection closes without sending an abort back.
        /// </summary>
        public void ConnectionAbortReceived( J1939Message message )
        {
            var msg = new ConnectionAbortMessage();
            msg.Read( message.Data );
            Log( string.Format( "Abort message received (Reason: {0})", msg.AbortReason ) );
            AbortConnection( msg.AbortReason.ToString() );
        }

        /// <summary>
        /// Every data frame stops both timers first, even one that is later ignored; only the path
        /// that waits for more packets, or a new clear-to-send, starts one again.
        /// </summary>
        public async Task DataTransferMessageReceivedAsync( J1939Message message )
        {
            firstDataPackageTimeout.Stop();
            dataPackageTimeout.Stop();

            if ( state != State.WAITING_FOR_DATA )
            {
                Log( string.Format( "Received data transfer {0} but is not in state {1}. Ignoring", message,
                                    State.WAITING_FOR_DATA ) );
                return;
            }

            // A frame must hold the sequence byte plus at least seven data bytes; anything of 7
            // bytes or fewer ends the transfer.
            if ( message.Data.Length <= 7 )
            {
                Log( string.Format(
                                   "Received data transfer {0} but message is too small. Expected at least {1} but got {2}. Aborting",
                                   message, 7, message.Data.Length ) );
                await SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.OTHER ).
                    ConfigureAwait( false );
                AbortConnection( ConnectionManagement.ConnectionAbortReason.OTHER.ToString() );
                return;
            }

            // Packets must arrive strictly in order; any skip or repeat aborts rather than being
            // buffered.
            var sequenceNumber = message.Data[0];
            if ( sequenceNumber != nextSequenceNumber )
            {
                Log( string.Format(
                                   "Received data transfer {0} but got sequence number {1}, expected {2}. Aborting with {3}",
                                   message, sequenceNumber, nextSequenceNumber,
                                   ConnectionManagement.ConnectionAbortReason.BAD_SEQUENCE_NUMBER ) );
                await
                    SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.BAD_SEQUENCE_NUMBER ).
                        ConfigureAwait( false );
                AbortConnection( ConnectionManagement.ConnectionAbortReason.BAD_SEQUENCE_NUMBER.ToString() );
                return;
            }

            // Each packet fills seven bytes, so sequence 3 writes at offset 14. Sequence 0,
            // reachable once the byte counter wraps past 255, would give offset -7 and is rejected
            // here.
            var nextFreeDataPosition = ( sequenceNumber - 1 ) * 7;
            if ( sequenceNumber == 0 || nextFreeDataPosition >= Payload.Length )
            {
                Log( string.Format(
                                   "Received data transfer {0} but sequence number {1} exceeds message length of {2}. Aborting",
                                   message, sequenceNumber, Payload.Length ) );
                await SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.OTHER ).
                    ConfigureAwait( false );
                AbortConnection( ConnectionManagement.ConnectionAbortReason.OTHER.ToString() );
                return;
            }
            // The last packet may be partly padding: with a 17-byte payload, sequence 3 starts at
            // 14 and copies min(17-14, 7) = 3 bytes.
            var bytesToCopy = Math.Min( Payload.Length - nextFreeDataPosition, message.Data.Length - 1 );
            Array.Copy( message.Data, 1, Payload.Data, nextFreeDataPosition, bytesToCopy );

            // Completion is decided by the packet count from the request-to-send, not by counting
            // copied bytes.
            if ( sequenceNumber == totalNumberOfPackets )
            {
                Log( string.Format( "Received data transfer {0} and whole message completely. Finishing communication",
                                    message ) );
                await OnCompletelyReceivedAsync().ConfigureAwait( false );
            }
            else
            {
                // With a window of 3, the first clear-to-send sets ctsCount to 1, so packet 3
                // triggers the next one and ctsCount becomes 2, after which packet 6 triggers the
                // next.
                if ( sequenceNumber == ctsCount* sendClearToSendAfterSequenceNumber )
                {
                    Log( string.Format( "Received data transfer {0}. Sending clear to send after sequence number {1}",
                                        message, sendClearToSendAfterSequenceNumber ) );

                    // nextSequenceNumber still equals the received number here, so after packet 3
                    // the request asks for 4 onward; the first-packet timer is armed inside
                    // SendClearToSendAsync.
                    await
                        SendClearToSendAsync( J1939NetworkManager.ClientInfo.Address, DestinationAddress,
                                              Payload.Pgn, sendClearToSendAfterSequenceNumber,
                                              (byte) ( nextSequenceNumber + 1 ) ).ConfigureAwait( false );

                    nextSequenceNumber = (byte) ( sequenceNumber + 1 );
                }
                else
                {
                    nextSequenceNumber = (byte) ( sequenceNumber + 1 );
                    Log( string.Format( "Received data transfer {0}. Awaiting next message with sequence number {1}",
                                        message, nextSequenceNumber ) );
                    dataPackageTimeout.Start();
                }
            }
        }

        /// <summary>
        /// Only the first request-to-send in INITIAL opens the transfer; later ones are logged and
        /// dropped.
        /// </summary>
        public async Task RequestToSendReceivedAsync( J1939Message message )
        {
            if ( state != State.INITIAL )
            {
                Log( string.Format( "Received {0} {1} but is not in state {2}. Ignoring",
                                    ConnectionManagement.ControlByte.REQUEST_TO_SEND, message, State.INITIAL ) );
                return;
            }

            var msg = new RequestToSendMessage();
            msg.Read( message.Data );

            // The buffer is sized from the announced length before that length is validated; the
            // checks below abort on bad values.
            Payload = new DataUnit( new byte[msg.TotalMessageLength], msg.MessagePgn );
            totalNumberOfPackets = msg.TotalNumberOfPackets;

            if ( msg.TotalMessageLength == 0 || totalNumberOfPackets == 0 || msg.NumberOfPacketsBeforeClearToSend == 0 )
            {
                Log( string.Format( "Received {0} {1} but message or packet length is zero. Aborting",
                                    ConnectionManagement.ControlByte.REQUEST_TO_SEND, message ) );
                await SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.OTHER ).
                    ConfigureAwait( false );
                AbortConnection( ConnectionManagement.ConnectionAbortReason.OTHER.ToString() );
                return;
            }

            // 1785 is 255 packets of 7 bytes, the most a one-byte sequence number can address.
            if ( msg.TotalMessageLength > 1785 )
            {
                Log( string.Format( "Received {0} {1} but message length of {2} is too large. Aborting",
                                    ConnectionManagement.ControlByte.REQUEST_TO_SEND, message,
                                    msg.TotalMessageLength ) );
                await SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.INSUFFICIENT_RESOURCES ).
                    ConfigureAwait( false );
                AbortConnection( ConnectionManagement.ConnectionAbortReason.INSUFFICIENT_RESOURCES.ToString() );
                return;
            }

            // The window is the smallest of total packets, the sender's limit and our own limit:
            // total 10, sender 5, own 3 gives 3.
            var possiblePacketsToSend = Math.Min( totalNumberOfPackets, msg.NumberOfPacketsBeforeClearToSend );
            if ( acceptedPacketCountPerCts < possiblePacketsToSend )
            {
                //We can't send more packets than fit in our buffer! So we respond with our buffer size.
                sendClearToSendAfterSequenceNumber = acceptedPacketCountPerCts;
            }
            else
            {
                //Looks like the sender wants to send fewer packets, so we'll play along
                sendClearToSendAfterSequenceNumber = possiblePacketsToSend;
            }

            // The state changes before the clear-to-send is awaited, so a data frame arriving
            // during the send is not dropped as out of state.
            state = State.WAITING_FOR_DATA;
            Log( string.Format( "Received {0} {1}. Responding with {2}, resending after sequence number {3}",
                                ConnectionManagement.ControlByte.REQUEST_TO_SEND, message,
                                ConnectionManagement.ControlByte.CLEAR_TO_SEND, sendClearToSendAfterSequenceNumber ) );
            // The first clear-to-send always requests starting at sequence 1 and raises ctsCount
            // from 0 to 1.
            await
                SendClearToSendAsync( J1939NetworkManager.ClientInfo.Address, DestinationAddress,
                                      msg.MessagePgn, sendClearToSendAfterSequenceNumber, 1 ).ConfigureAwait( false );
        }

        /// <summary>
        /// async void, so callers cannot wait for the abort message; the timers are stopped before
        /// it and disposed after it.
        /// </summary>
        protected override async void Dispose( bool disposeAll )
        {
            // Stopped before the abort is awaited, so no timeout fires once Dispose has returned.
            dataPackageTimeout.Stop();
            firstDataPackageTimeout.Stop();
            // A transfer that is still open when disposed is ended toward the peer with an abort.
            if ( state != State.CLOSED )
            {
                await
                    SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.OTHER ).
                        ConfigureAwait( false );
            }

            state = State.CLOSED;

            // Handlers are detached before disposing so the timers hold no reference back to this
            // connection.
            dataPackageTimeout.Elapsed -= DataPackageTimeoutElapsed;
            dataPackageTimeout.Dispose();

            firstDataPackageTimeout.Elapsed -= FirstDataPackageTimeoutElapsed;
            firstDataPackageTimeout.Dispose();
        }

        /// <summary>
        /// Closes locally and notifies listeners; it sends nothing itself, so callers that must
        /// tell the peer send the abort first.
        /// </summary>
        private void AbortConnection( string abortReason )
        {
            state = State.CLOSED;
            dataPackageTimeout.Stop();
            firstDataPackageTimeout.Stop();
            if ( !ReferenceEquals( ConnectionAborted, null ) )
            {
                ConnectionAborted( this, new AbortEventArgs( abortReason, DestinationAddress ) );
            }
        }

        /// <summary>
        /// Fires when the gap timer runs out between packets of one window; it sends a TIMEOUT
        /// abort and then closes.
        /// </summary>
        private async void DataPackageTimeoutElapsed( object sender, ElapsedEventArgs e )
        {
            Log( string.Format( "Timeout: Data package {0} ms too late. Aborting connection",
                                DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds ) );
            await SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.TIMEOUT ).ConfigureAwait( false );
            AbortConnection( ConnectionManagement.ConnectionAbortReason.TIMEOUT.ToString() );
        }

        /// <summary>
        /// Same handling as the gap timeout, but for the first packet after a clear-to-send.
        /// </summary>
        private async void FirstDataPackageTimeoutElapsed( object sender, ElapsedEventArgs e )
        {
            Log( string.Format( "Timeout: First data package {0} ms too late. Aborting connection",
                                FIRST_DATA_PACKAGE_TIMEOUT_TIME.TotalMilliseconds ) );
            await SendConnectionAbortAsync( ConnectionManagement.ConnectionAbortReason.TIMEOUT ).ConfigureAwait( false );
            AbortConnection( ConnectionManagement.ConnectionAbortReason.TIMEOUT.ToString() );
        }

        /// <summary>
        /// The acknowledge is sent before the state is closed and the event is raised, so listeners
        /// see the transfer already acknowledged.
        /// </summary>
        private async Task OnCompletelyReceivedAsync()
        {
            var ack = new EndOfMessageAcknowledgeMessage( J1939NetworkManager.ClientInfo.Address, DestinationAddress,
                                                          Payload.Pgn, Payload.Length );
            await SendMessageAsync( ack ).ConfigureAwait( false );
            state = State.CLOSED;
            if ( !ReferenceEquals( CompletelyReceived, null ) )
            {
                // Src is the remote sender and Dest is this node, since the rebuilt message is
                // delivered as if received in one piece; the timestamp is local wall-clock time.
                var receivedMessage = new J1939Message
                                          {
                                              Data = Payload.Data,
                                              Src = DestinationAddress,
                                              Dest = J1939NetworkManager.ClientInfo.Address,
                                              Pgn = Payload.Pgn,
                                              Prio = 0,
                                              Timestamp = TimeSpan.FromTicks( DateTime.Now.Ticks )
                                          };
                CompletelyReceived( this, receivedMessage );
            }
        }

        /// <summary>
        /// The counter rises and the first-packet timer starts before the send is awaited, so the
        /// wait is measured from just before transmission.
        /// </summary>
        private async Task SendClearToSendAsync( byte sourceAddress, byte destinationAddress, ushort messagePgn,
                                                 byte numberOfPacketsToSend, byte nextPacketSequenceNumber )
        {
            var msg = new ClearToSendMessage( sourceAddress, destinationAddress, messagePgn,
                                              numberOfPacketsToSend, nextPacketSequenceNumber );

            ctsCount++;
            firstDataPackageTimeout.Start();
            await SendMessageAsync( msg ).ConfigureAwait( false );
        }

        /// <summary>
        /// Moves only forward: INITIAL until a valid request-to-send, WAITING_FOR_DATA during
        /// transfer, CLOSED after completion, abort or dispose.
        /// </summary>
        private enum State
        {
            INITIAL,
            WAITING_FOR_DATA,

            CLOSED
        }
    }
}
