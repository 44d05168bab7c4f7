/*
 * Wraps another J1939 client so that messages longer than eight bytes travel with the transport
 * protocol, keeping at most one incoming and one outgoing connection per remote name. SendMessage
 * sends short messages directly and gives longer ones to an OutgoingConnection, and that
 * connection's Closed event later raises J1939MsgSent. Frames from the wrapped client that are
 * addressed to this client's address are routed by PGN: connection-management frames drive both
 * directions, and data-transfer frames feed the IncomingConnection. Once a message is complete, it
 * is raised through J1939MsgRcv alongside every other received frame. Each dictionary is guarded
 * by its own lock, and a change of this client's own name closes all connections.
 */
using DalroDex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalroRex.TransportProtocol
{
	public class J1939TransportProtocolClient : IJ1939Client
	{
		private readonly IClientAddressLookup addressLookup;
		private readonly ILogger logger;
		private readonly string tag;
		private readonly IJ1939Client underlyingClient;
		/// <summary>
		/// Handed to each IncomingConnection when it opens, so a later change affects only
		/// connections opened after it.
		/// </summary>
		private byte acceptedPacketCountPerCts;
		/// <summary>
		/// Passed by value to each new OutgoingConnection and on to its request-to-send, so a later
		/// change applies only to connections opened after it.
		/// </summary>
		private byte maxPacketCountPerCts;
		/// <summary>
		/// Keyed by the remote sender's name; a new request-to-send from the same name replaces
		/// that sender's entry.
		/// </summary>
		private readonly Dictionary<J1939Name, IncomingConnection> incomingConnections = new Dictionary<J1939Name, IncomingConnection>();
		/// <summary>
		/// Keyed by destination name; OpenOutgoingConnection refuses a second entry for a name
		/// until the first has been removed.
		/// </summary>
		private readonly Dictionary<J1939Name, OutgoingConnection> outgoingConnections = new Dictionary<J1939Name, OutgoingConnection>();

		public J1939TransportProtocolClient(IJ1939Client underlyingClient)
		{
			// Set through the properties, which reject zero; both start at 255, the largest value
			// a byte holds.
			AcceptedPacketCountPerCts = 0xff;
			MaxPacketCountPerCts = 0xff;
			this.underlyingClient = underlyingClient;
			this.underlyingClient.AddressChanged += OnAddressChanged;
			// Every frame the wrapped client receives passes through OnMessageReceived first;
			// Dispose detaches both handlers.
			this.underlyingClient.J1939MsgRcv += OnMessageReceived;
			// Connections are keyed by name, so frame source and destination addresses are
			// resolved through this lookup.
			addressLookup = new J1939BusClientsAddressLookup(underlyingClient);
			logger = Logger.Instance;
			tag = $"{GetType().Name}({underlyingClient.Name})";
		}

		public event EventHandler<NameAddressEventArgs> AddressChanged {
			add {
				underlyingClient.AddressChanged += value;
			}
			remove {
				underlyingClient.AddressChanged -= value;
			}
		}

		/// <summary>
		/// Raised only by this class: at once for messages of up to eight bytes, and for longer
		/// ones after their OutgoingConnection closes, aborted transfers included.
		/// </summary>
		public event EventHandler<J1939MessageSentEventArgs> J1939MsgSent;

		public event EventHandler<AddressClaimDoneEventArgs> AddressClaimDone {
			add {
				underlyingClient.AddressClaimDone += value;
			}
			remove {
				underlyingClient.AddressClaimDone -= value;
			}
		}

		public event EventHandler<AddressEventArgs> GetRequestForAddressClaim {
			add {
				underlyingClient.GetRequestForAddressClaim += value;
			}
			remove {
				underlyingClient.GetRequestForAddressClaim -= value;
			}
		}

		/// <summary>
		/// Handlers are stored in a private event rather than on the wrapped client, because
		/// transport frames are held back and reassembled messages are added before they reach
		/// handlers.
		/// </summary>
		public event EventHandler<J1939Message> J1939MsgRcv {
			add {
				J1939MsgRcvProxy += value;
			}
			remove {
				J1939MsgRcvProxy -= value;
			}
		}

		private event EventHandler<J1939Message> J1939MsgRcvProxy;

		public byte Address {
			get {
				return underlyingClient.Address;
			}
			set {
				underlyingClient.Address = value;
			}
		}

		public Dictionary<J1939Name, byte> BusClients {
			get {
				return underlyingClient.BusClients;
			}
		}

		public bool IsPgnFilterActivated {
			get {
				return underlyingClient.IsPgnFilterActivated;
			}
			set {
				underlyingClient.IsPgnFilterActivated = value;
			}
		}

		public J1939Name Name {
			get {
				return underlyingClient.Name;
			}
			set {
				underlyingClient.Name = value;
			}
		}

		public byte AcceptedPacketCountPerCts {
			// CTS packets can hold up to 255 packets. Fields send more CTS from time
			// to time, in which case you can set this to a lower value here.
			get {
				return acceptedPacketCountPerCts;
			}
			set {
				// Because the type is a byte, zero is the only value rejected.
				if (value > 0) {
					acceptedPacketCountPerCts = value;
				} else {
					throw new ArgumentException("Value has to be greater then 0");
				}
			}
		}

		public byte MaxPacketCountPerCts {
			// Local overwrite of maximum packets per CTS received from remote.
			// Value must not exceed 0xff (255-default)
			get {
				return maxPacketCountPerCts;
			}
			set {
				if (value > 0) {
					maxPacketCountPerCts = value;
				} else {
					throw new ArgumentException("Value has to be greater than 0");
				}
			}
		}

		/// <summary>
		/// Delete all connections.
		/// </summary>
		public void DeleteAllConnections()
		{
			lock (outgoingConnections) {
				// Each close removes the entry, so the loop keeps taking the first entry until the
				// dictionary is empty; the nested locks in the close methods re-enter the lock
				// already held.
				while (outgoingConnections.Count > 0) {
					var (name, outgoingConnection) = outgoingConnections.First();
					CloseOutgoingConnection(outgoingConnection, name);
				}
			}
			lock (incomingConnections) {
				while (incomingConnections.Count > 0) {
					var (name, incomingConnection) = incomingConnections.First();
					CloseIncomingConnection(incomingConnection, name);
				}
			}
		}

		public void Dispose()
		{
			underlyingClient.AddressChanged -= OnAddressChanged;
			underlyingClient.J1939MsgRcv -= OnMessageReceived;
			underlyingClient.Dispose();
		}

		public void RegisterPgnFilter(ushort pgn)
		{
			underlyingClient.RegisterPgnFilter(pgn);
		}

		public void RegisterPgnFilter(ushort pgn, byte muxPos, byte muxVal)
		{
			underlyingClient.RegisterPgnFilter(pgn, muxPos, muxVal);
		}

		/// <summary>
		/// Send a message with arbitrary length.
		/// </summary>
		/// <param name="msg">Message</param>
		public void SendMessage(J1939Message msg)
		{
			var len = msg.Data.Length;
			// Eight bytes fit one frame: an 8-byte message goes out directly and J1939MsgSent
			// fires at once, while a 9-byte message takes the transport path.
			if (len <= 8) {
                underlyingClient.SendMessage(msg);
                J1939MsgSent?.Invoke(this, new J1939MessageSentEventArgs(msg));
            } else {
				// 1785 is 255 packets of 7 bytes each, the most a one-byte packet count can
				// address.
				if (len > 1785) {
					throw new J1939ClientException(J1939ClientException.KIND.MESSAGE_TOO_LARGE,
						$"The message with ID {msg.Identifier} is too large ({len} exceeds {1785} bytes)");
				}
				// Returns once the request-to-send is out; J1939MsgSent follows later, when the
				// connection closes.
				SendLargeMessage(msg);
			}
		}

		public void Subscribe()
		{
			underlyingClient.Subscribe();
		}

		public void Unsubscribe()
		{
			underlyingClient.Unsubscribe();
		}

		private void CloseIncomingConnection(IncomingConnection incomingConnection, J1939Name name)
		{
			lock (incomingConnections) {
				// Handlers are detached before disposal, so nothing the connection raises while
				// being disposed comes back into this class.
				incomingConnection.CompletelyReceived -= OnIncomingMessageCompletelyReceived;
				incomingConnection.ConnectionAborted -= OnIncomingConnectionAborted;
				incomingConnection.Dispose();
				incomingConnections.Remove(name);
			}
		}

		private void CloseOutgoingConnection(OutgoingConnection outgoingConnection, J1939Name name)
		{
			lock (outgoingConnections) {
				// Disposed before detaching, so a transfer still open reports its abort as sent
				// event; that report closes it here again, which finds it closed.
				outgoingConnection.Dispose();
				outgoingConnection.Closed -= OnOutgoingConnectionClosed;
				outgoingConnections.Remove(name);
			}
		}

		private void OnAddressChanged(object sender, NameAddressEventArgs e)
		{
			// Address changes of other clients are ignored; a change of this client's own name
			// closes every connection in both directions.
			if (e.Name != Name) {
				return;
			}
			DeleteAllConnections();
		}

		private void OnConnectionManagementMessageReceived(J1939Message msg)
		{
			try {
				// If the lookup or a handler throws KeyNotFoundException, the frame is logged and
				// dropped.
				var name = addressLookup.NameForAddress(msg.Src);
				OutgoingConnection outgoingConnection;
				// The outgoing connection is looked up under the lock and then used outside it, so
				// CTS and acknowledgement handling runs without holding the dictionary.
				lock (outgoingConnections) {
					outgoingConnections.TryGetValue(name, out outgoingConnection);
				}
				// Byte 0 selects the kind; the null checks ignore frames for a direction that has
				// no open connection.
				var controlByte = (ConnectionManagement.ControlByte)msg.Data[0];
				switch (controlByte) {
					case ConnectionManagement.ControlByte.CLEAR_TO_SEND:
						outgoingConnection?.ClearToSendReceived(msg);
						break;
					case ConnectionManagement.ControlByte.CONNECTION_ABORT:
						// An abort from a name reaches whichever of that name's incoming and
						// outgoing connections exist.
						lock (incomingConnections) {
							if (incomingConnections.TryGetValue(name, out var incomingConnection)) {
								incomingConnection.ConnectionAbortReceived(msg);
							}
						}

						outgoingConnection?.ConnectionAbortReceived(msg);
						break;
					case ConnectionManagement.ControlByte.END_OF_MESSAGE_ACKNOWLEDGE:
						outgoingConnection?.EndOfMessageAcknowledgeReceived(msg);
						break;
					case ConnectionManagement.ControlByte.REQUEST_TO_SEND:
						// A request-to-send always opens a fresh incoming connection and replaces
						// any unfinished one from the same name.
						OpenIncomingConnection(name).RequestToSendReceived(msg);
						break;
					default:
						break;
				}
			} catch (KeyNotFoundException exception) {
				logger.Warn(tag, exception.ToString());
			}
		}

		private void OnDataTransferMessageReceived(J1939Message msg)
		{
			try {
				var name = addressLookup.NameForAddress(msg.Src);
				lock (incomingConnections) {
					// Data packets from a name with no incoming connection are dropped.
					if (incomingConnections.TryGetValue(name, out var incomingConnection)) {
						incomingConnection.DataTransferMessageReceived(msg);
					}
				}
			} catch (KeyNotFoundException exception) {
				logger.Warn(tag, exception.ToString());
			}
		}

		private void OnIncomingMessageCompletelyReceived(object sender, J1939Message msg)
		{
			// The connection is closed under the lock, and the message is raised after the lock is
			// released; if the entry is already gone, nothing is raised.
			lock (incomingConnections) {
				var name = addressLookup.NameForAddress(msg.Src);
				if (!incomingConnections.TryGetValue(name, out var incomingConnection)) {
					return;
				}
				CloseIncomingConnection(incomingConnection, name);
			}
			J1939MsgRcvProxy?.Invoke(this, msg);
		}

		private void OnMessageReceived(object sender, J1939Message message)
		{
			// Only transport frames addressed to this client are intercepted; everything else
			// passes on unchanged, with the wrapped client as sender.
			if (message.Dest == Address) {
				if (message.Pgn == ConnectionManagement.PGN) {
					OnConnectionManagementMessageReceived(message);
					return;
				}
				if (message.Pgn == DataTransfer.PGN) {
					OnDataTransferMessageReceived(message);
					return;
				}
			}
            J1939MsgRcvProxy?.Invoke(sender, message);
		}

		private void OnOutgoingConnectionClosed(object sender, J1939MessageSentEventArgs e)
		{
			lock(outgoingConnections) {
				// The name is resolved from the destination, and the entry is removed before
				// J1939MsgSent, so a handler can send the next large message to that destination.
				var name = addressLookup.NameForAddress(e.Message.Dest);
				CloseOutgoingConnection((OutgoingConnection)sender, name);
			}
            J1939MsgSent?.Invoke(this, e);
        }

		private IncomingConnection OpenIncomingConnection(J1939Name destinationName)
		{
			lock (incomingConnections) {
				if (incomingConnections.TryGetValue(destinationName, out var value)) {
					value.Dispose();
				}
				// The new connection takes the current AcceptedPacketCountPerCts.
				value = new IncomingConnection(logger, underlyingClient, addressLookup, destinationName, AcceptedPacketCountPerCts);
				value.CompletelyReceived += OnIncomingMessageCompletelyReceived;
				value.ConnectionAborted += OnIncomingConnectionAborted;
				incomingConnections[destinationName] = value;
				return value;
			}
		}


		private void OnIncomingConnectionAborted(object sender, AbortEventArgs e)
		{
			lock (incomingConnections) {
				var name = addressLookup.NameForAddress(e.SrcAddress);
				// Does nothing if no entry remains for the aborting name.
				if (!incomingConnections.TryGetValue(name, out var incomingConnection)) {
					return;
				}
				CloseIncomingConnection(incomingConnection, name);
			}
		}

		private OutgoingConnection OpenOutgoingConnection(J1939Name destinationName)
		{
			lock (outgoingConnections) {
				// Only one outgoing transfer per destination: a second large message throws until
				// J1939MsgSent reports the first one.
				if (outgoingConnections.ContainsKey(destinationName)) {
					throw new J1939ClientException(J1939ClientException.KIND.TRANSPORT_INVALID_STATE,
						$"Another outgoing connection to destination {destinationName} is already open. Wait for the {nameof(J1939MsgSent)} event before sending the next large message");
				}
				var value = new OutgoingConnection(logger, underlyingClient, addressLookup, destinationName, maxPacketCountPerCts);
				value.Closed += OnOutgoingConnectionClosed;
				outgoingConnections[destinationName] = value;
				return value;
			}
		}

		private void SendLargeMessage(J1939Message msg)
		{
			// An exception from the lookup or from opening the connection reaches the caller of
			// SendMessage before anything is sent.
			var name = addressLookup.NameForAddress(msg.Dest);
			OpenOutgoingConnection(name).RequestToSend(msg);
		}
	}
}
