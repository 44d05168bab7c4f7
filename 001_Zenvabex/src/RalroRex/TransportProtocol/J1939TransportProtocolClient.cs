/*
 * Layers the J1939 transport protocol over a base client so that messages up to 1785 bytes can be
 * sent and received. Outgoing messages of at most 8 bytes go straight to the base client. Larger
 * ones open an outgoing connection keyed by the destination's name, run its request-to-send
 * exchange and then close it. Incoming frames addressed to this node are routed by PGN to
 * connection-management or data-transfer handling, which find connections by the sender's name.
 * Other frames for this node or the global address are delivered directly. Each delivered message
 * is raised unbuffered and also queued through the external event buffer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.Exceptions.J1939;
using RalroRex.TransportProtocol.Messages;
using Zenvabex.Properties;
using Zenvabex.Util;

namespace RalroRex.TransportProtocol
{
    public sealed class J1939TransportProtocolClient : IJ1939ClientInternal, IJ1939TpConfiguration
    {
        private readonly IClientAddressLookup addressLookup;
        private readonly IExternalEventBufferService externalEventBufferService;
        private readonly OpenConnections<IIncomingConnection> incomingConnections;
        private readonly IJ1939NetworkManager j1939NetworkManager;
        private readonly ILogger logger;
        private readonly OpenConnections<IOutgoingConnection> outgoingConnections;
        private readonly string tag;
        private readonly IJ1939BaseClient underlyingClient;

        /// <summary>
        /// Both limits start at 255 from the constructor, and the setters keep them non-zero.
        /// </summary>
        private byte acceptedPacketCountPerCts;
        private byte maxPacketCountPerCts;

        public J1939TransportProtocolClient( IJ1939NetworkManager j1939NetworkManager,
                                             IJ1939BaseClient underlyingClient, ILogger logger,
                                             IClientAddressLookup addressLookup,
                                             ITpConnectionFactory tpConnectionFactory,
                                             IExternalEventBufferService externalEventBufferService )
        {
            this.externalEventBufferService = externalEventBufferService;
            // Buffered events tagged with IJ1939Client are handed back to ProcessBufferedMessage,
            // which raises J1939MsgRcv.
            this.externalEventBufferService.RegisterProcessingAction( typeof (IJ1939Client),
                                                                      ProcessBufferedMessage );
            // The incoming lifecycle receives this instance so that each connection it opens
            // reports completion and aborts to the internal handlers below.
            incomingConnections = new OpenConnections<IIncomingConnection>( new IncomingConnectionLifecycle(
                                                                                                            tpConnectionFactory,
                                                                                                            this ) );
            outgoingConnections = new OpenConnections<IOutgoingConnection>( new OutgoingConnectionLifecycle(
                                                                                                            tpConnectionFactory,
                                                                                                            this ) );
            // These go through the property setters, so the non-zero check applies; 255 is the
            // largest value a byte can hold.
            AcceptedPacketCountPerCts = byte.MaxValue;
            MaxPacketCountPerCts = byte.MaxValue;
            this.j1939NetworkManager = j1939NetworkManager;
            this.underlyingClient = underlyingClient;
            this.j1939NetworkManager.ClientAddressChanged += J1939NetworkManagerClientAddressChanged;
            this.underlyingClient.J1939MsgRcv += OnMessageReceived;

            this.addressLookup = addressLookup;
            this.logger = logger;
            // The log tag is the class name followed by the local client's name in parentheses.
            tag = string.Format( "{0}({1})", GetType().Name, j1939NetworkManager.ClientInfo.Name );
        }

        /// <summary>
        ///     Buffered Event for J1939 Message Received
        /// </summary>
        public event EventHandler<J1939MessageRcvEventArgs> J1939MsgRcv;


        /// <summary>
        ///     Unbuffered Event for J1939 Message Received
        /// </summary>
        public event EventHandler<J1939MessageRcvEventArgs> J1939MsgRcvUnbuffered;

        public byte AcceptedPacketCountPerCts
        {
            get { return acceptedPacketCountPerCts; }
            set
            {
                // Only 1 to 255 is accepted; assigning 0 throws and leaves the previous value in
                // place.
                if ( value > 0 )
                {
                    acceptedPacketCountPerCts = value;
                }
                else
                {
                    throw new RalroRexException( Resource.ErrorJ1939TransportValueHasToBeGreater0,
                                                   "ErrorJ1939TransportValueHasToBeGreater0", null );
                }
            }
        }

        public byte MaxPacketCountPerCts
        {
            get { return maxPacketCountPerCts; }
            set
            {
                // The same rule as AcceptedPacketCountPerCts applies: 0 throws and the old value
                // stays.
                if ( value > 0 )
                {
                    maxPacketCountPerCts = value;
                }
                else
                {
                    throw new RalroRexException( Resource.ErrorJ1939TransportValueHasToBeGreater0,
                                                   "ErrorJ1939TransportValueHasToBeGreater0", null );
                }
            }
        }

        public void DeleteAllConnections()
        {
            // Closes both connection sets, outgoing first.
            outgoingConnections.CloseAll();
            incomingConnections.CloseAll();
        }

        public void Dispose()
        {
            // Reverses the constructor's buffer registration and both event subscriptions, then
            // disposes the base client.
            externalEventBufferService.UnregisterAction( typeof (IJ1939Client) );
            j1939NetworkManager.ClientAddressChanged -= J1939NetworkManagerClientAddressChanged;
            underlyingClient.J1939MsgRcv -= OnMessageReceived;
            underlyingClient.Dispose();
        }

        public async Task<J1939MessageSentResult> SendMessageAsync( J1939Message msg )
        {
            // Size picks the path: for example, 8 bytes goes out as one frame, 9 to 1785 bytes
            // uses the transport protocol, and 1786 bytes throws.
            var size = msg.Data.Length;
            //Message size up to 8 bytes -> NormalMessage
            if ( size <= 8 )
            {
                await underlyingClient.SendMessageAsync( msg ).ConfigureAwait( false );
                // A direct send returns a default result object.
                return new J1939MessageSentResult();
            }
            //Message in the range of a Tp Message
            if ( size <= 1785 )
            {
                return await SendLargeMessageAsync( msg ).ConfigureAwait( false );
            }
            //Message size above the limit
            throw new RalroRexException( Resource.ErrorJ1939MessageTooLarge,
                                           "ErrorJ1939MessageTooLarge",
                                           new List<object> { msg.Identifier, size, 1785 } );
        }

        internal void OnIncomingConnectionAborted( object sender, AbortEventArgs e )
        {
            // The aborting peer's address is resolved to the name that keys the incoming set; an
            // unknown address throws out of this handler.
            var name = addressLookup.NameForAddress( e.SrcAddress );
            incomingConnections.Close( name );
        }

        internal void OnIncomingMessageCompletelyReceived( object sender, J1939Message msg )
        {
            var name = addressLookup.NameForAddress( msg.Src );
            // The message is raised only when Close returns true for the sender's name.
            if ( incomingConnections.Close( name ) )
            {
                J1939MsgRcvHandler( this, msg );
            }
        }

        private void J1939MsgRcvHandler( object sender, J1939Message message )
        {
            var args = new J1939MessageRcvEventArgs( message );
            // Every message goes to the buffer, which later raises J1939MsgRcv, and is also raised
            // immediately on J1939MsgRcvUnbuffered.
            externalEventBufferService.ProvideBufferedEvent( new BufferedEvent
                                                                 {
                                                                     EventArgObject = args,
                                                                     SenderType = typeof (IJ1939Client)
                                                                 } );
            J1939MsgRcvUnbuffered?.Invoke( sender, args );
        }

        private void J1939NetworkManagerClientAddressChanged( object sender, NameAddressEventArgs e )
        {
            // Connections are keyed by names resolved from addresses, so any address change drops
            // every open connection in both directions.
            DeleteAllConnections();
        }

        //Connection Management PGN = 60416
        private async Task OnConnectionManagementMessageReceivedAsync( J1939Message msg )
        {
            // Null or empty data has no control byte to dispatch on, so the frame is ignored.
            if ( msg.Data == null || msg.Data.Length == 0 )
            {
                return;
            }

            try
            {
                var name = addressLookup.NameForAddress( msg.Src );
                // The sender's outgoing connection is looked up before the switch and may be null;
                // each case that uses it checks for that first.
                var connection = await outgoingConnections.Get( name ).ConfigureAwait( false );

                switch ( msg.Data[0] )
                {
                    case (byte) ConnectionManagement.ControlByte.CLEAR_TO_SEND:
                        connection?.ClearToSendReceivedAsync( msg );
                        break;
                    case (byte) ConnectionManagement.ControlByte.CONNECTION_ABORT:
                        // An abort from the peer is passed to both the incoming and the outgoing
                        // connection for that name, whichever of them exists.
                        var incoming = await incomingConnections.Get( name ).ConfigureAwait( false );
                        incoming?.ConnectionAbortReceived( msg );
                        connection?.ConnectionAbortReceived( msg );
                        break;
                    case (byte) ConnectionManagement.ControlByte.END_OF_MESSAGE_ACKNOWLEDGE:
                        if ( connection != null )
                        {
                            await connection.EndOfMessageAcknowledgeReceivedAsync( msg ).ConfigureAwait( false );
                        }
                        break;
                    case (byte) ConnectionManagement.ControlByte.REQUEST_TO_SEND:
                        // A request to send always leads to an incoming connection being opened
                        // for the sender, replacing one that is already open for that name.
                        await
                            OpenIncomingConnection( name ).RequestToSendReceivedAsync( msg ).ConfigureAwait( false );
                        break;
                    case (byte) ConnectionManagement.ControlByte.BROADCAST_ANNOUNCE_MESSAGE:
                        // Broadcast announcements are ignored, and so are control bytes not listed
                        // here.
                        break;
                }
            }
            catch ( RalroRexException e )
            {
                // RalroRexException failures, such as an unknown sender address, are logged as
                // warnings and the frame is dropped; other exception types are not caught here.
                logger.Warn( tag, e.ToString(), LoggerType.BIN );
            }
        }

        //Data transfer PGN = EB00 (60160)
        private async Task OnDataTransferMessageReceivedAsync( J1939Message msg )
        {
            try
            {
                var name = addressLookup.NameForAddress( msg.Src );
                var connection = await incomingConnections.Get( name ).ConfigureAwait( false );

                // Data packets from a sender with no open incoming connection are dropped.
                if ( connection == null )
                {
                    return;
                }

                await connection.DataTransferMessageReceivedAsync( msg ).ConfigureAwait( false );
            }
            catch ( RalroRexException e )
            {
                logger.Warn( tag, e.ToString(), LoggerType.BIN );
            }
        }

        private async void OnMessageReceived( object sender, J1939Message message )
        {
            // Only frames sent to this node's current address count as transport traffic. For
            // example, a connection-management frame sent to address 255 falls to the else branch
            // and is delivered as an ordinary message.
            if ( message.Dest == j1939NetworkManager.ClientInfo.Address &&
                 message.Pgn == 60416 )
            {
                await OnConnectionManagementMessageReceivedAsync( message ).ConfigureAwait( false );
            }
            else if ( message.Dest == j1939NetworkManager.ClientInfo.Address &&
                      message.Pgn == 60160 )
            {
                await OnDataTransferMessageReceivedAsync( message ).ConfigureAwait( false );
            }
            else
            {
                // 255 is the J1939 global destination; frames addressed to any other node are
                // dropped.
                if ( message.Dest == j1939NetworkManager.ClientInfo.Address || message.Dest == 255 )
                {
                    J1939MsgRcvHandler( sender, message );
                }
            }
        }

        private IIncomingConnection OpenIncomingConnection( J1939Name destinationName )
        {
            IIncomingConnection connection;
            // If TryOpen fails, the existing entry for that name is closed and opening is tried
            // once more, and the outcome of that retry is returned.
            if ( !incomingConnections.TryOpen( destinationName, out connection ) )
            {
                incomingConnections.Close( destinationName );
                incomingConnections.TryOpen( destinationName, out connection );
            }
            return connection;
        }

        private IOutgoingConnection OpenOutgoingConnection( J1939Name destinationName )
        {
            IOutgoingConnection connection;
            // When TryOpen fails, the send throws an invalid-state exception, whereas
            // OpenIncomingConnection replaces the existing connection.
            if ( !outgoingConnections.TryOpen( destinationName, out connection ) )
            {
                throw new RalroRexException( Resource.ErrorJ1939TransportInvalidState,
                                               "ErrorJ1939TransportInvalidState",
                                               new List<object> { destinationName } );
            }
            return connection;
        }

        private void ProcessBufferedMessage( BufferedEvent bufferedEvent )
        {
            // Buffered events whose argument object is not a J1939MessageRcvEventArgs are ignored.
            var args = bufferedEvent.EventArgObject as J1939MessageRcvEventArgs;
            if ( args != null )
            {
                J1939MsgRcv?.Invoke( this, args );
            }
        }

        private async Task<J1939MessageSentResult> SendLargeMessageAsync( J1939Message msg )
        {
            // The destination address becomes the name that keys the outgoing connection, and the
            // connection is closed once the request-to-send exchange returns its result.
            var name = addressLookup.NameForAddress( msg.Dest );
            var result = await OpenOutgoingConnection( name ).RequestToSendAsync( msg ).ConfigureAwait( false );
            outgoingConnections.Close( name );
            return result;
        }
    }
}
