/*
 * Runs the sending side of one transport-protocol transfer to one destination as a state machine.
 * RequestToSend sends the request and starts the CTS timer; each CTS sets a window of packets that
 * SendNextPacket sends in one loop; the end-of-message acknowledgement ends the transfer. The
 * owning client feeds in CTS, abort and acknowledgement frames, while the two timers raise Elapsed
 * on pool threads and abort with TIMEOUT. Every ending, success or abort, goes through Close,
 * which raises Closed with the payload and any abort reason.
 */
using DalroDex;
using RalroRex.TransportProtocol.Messages;
using System;
using System.Linq;
using System.Timers;
using static RalroRex.TransportProtocol.ConnectionManagement;

namespace RalroRex.TransportProtocol
{
	public class OutgoingConnection : ConnectionBase
	{
		public const byte DEFAULT_PACKETS_SEND_BEFORE_CTS = 255;
		/// <summary>
		/// Wait allowed for a CTS after the request or after each window, and for the
		/// acknowledgement after the last packet.
		/// </summary>
		private readonly TimeSpan CLEAR_TO_SEND_TIMEOUT_TIME = TimeSpan.FromMilliseconds(1250);
		/// <summary>
		/// Wait allowed after a CTS asking for zero packets before the hold counts as a timeout.
		/// </summary>
		private readonly TimeSpan HOLD_CONNECTION_OPEN_TIMEOUT_TIME = TimeSpan.FromMilliseconds(1050);
		/// <summary>
		/// Last sequence number of the current window; after sending it, the connection waits for
		/// the next CTS.
		/// </summary>
		private byte awaitClearToSendAfterSequenceNumber;
		private readonly object ctsLock;
		private Timer clearToSendTimeout;
		private Timer holdConnectionOpenTimeout;
		private byte nextSequenceNumber = 1;
		private readonly byte maxPacketCountPerCts;
		private State state;
		private byte totalNumberOfPackets;

		public OutgoingConnection(ILogger logger, IJ1939Client client, IClientAddressLookup addressLookup,
			J1939Name destinationName, byte maxPacketCountPerCts) : base(logger, client, addressLookup, destinationName)
		{
			if (maxPacketCountPerCts == 0) {
				throw new ArgumentException("Value has to be greater than 0", nameof(maxPacketCountPerCts));
			}
			ctsLock = new object();
			this.maxPacketCountPerCts = maxPacketCountPerCts;
			// Setting Enabled and then calling Stop leaves the timer stopped; with AutoReset off,
			// each later Start arms it for one firing.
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

		public event EventHandler<J1939MessageSentEventArgs> Closed;

		public void ClearToSendReceived(J1939Message message)
		{
			// When receiving a CTS, the connection is no longer in hold state
			holdConnectionOpenTimeout.Stop();
			// A CTS answers the pending wait, so this timer stops as well.
			clearToSendTimeout.Stop();
			lock (ctsLock) {
				Log($"Received {ControlByte.CLEAR_TO_SEND} {message}");
				if (state == State.INITIAL) {
					ThrowInvalidState(
						"RequestToSend packet has not been sent when a clear to send packet was received.",
						State.REQUESTING_TO_SEND, State.SENDING, State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE);
				} else if (state == State.CLOSED) {
					return;
				} else if (state == State.SENDING) {
					Log("Connection Abort with reason: CTS messages received when data transfer is in progress");
					// "Abort when the state is wrong": 3.14 says that in general, when a CTS is received in a wrong state, it's okay
					// to abort the connection.
					// However, the conformance test testClearToSendInSendingState insists on the more specific
					// "CR[04] Unexpected Clear-to-send Protocol abort"
					SendConnectionAbort(ConnectionAbortReason.UNEXPECTED_CTS);
					Close(ConnectionAbortReason.UNEXPECTED_CTS);
					return;
				}
				var clearToSendMessage = new ClearToSendMessage();
				clearToSendMessage.Read(message.Data);
				// The state is left unchanged; a later CTS with a nonzero count stops the hold
				// timer at the top of this method.
				if (clearToSendMessage.NumberOfPacketsToSend == 0) {
					// Initiate transfer later
					holdConnectionOpenTimeout.Start();
					return;
				}
				// Example: with 20 packets where 1 to 10 are sent, nextSequenceNumber is 11, so a
				// resume point above 12 or above 20 aborts; earlier packets can be requested
				// again.
				if (clearToSendMessage.NextPacketSequenceNumber > totalNumberOfPackets ||
					clearToSendMessage.NextPacketSequenceNumber > nextSequenceNumber + 1) {
					Log("Connection Abort with reason: Remote requests too many packets or a packet not sent or to-be-sent yet");
					SendConnectionAbort(ConnectionAbortReason.UNEXPECTED_DATA_TRANSFER_PACKET);
					Close(ConnectionAbortReason.UNEXPECTED_DATA_TRANSFER_PACKET);
					return;
				}
				nextSequenceNumber = clearToSendMessage.NextPacketSequenceNumber;
				// Example: with 20 packets and a resume point of 15, at most 20 - 15 + 1 = 6
				// packets may be requested, and 7 aborts with OTHER.
				if (clearToSendMessage.NumberOfPacketsToSend >
					totalNumberOfPackets - nextSequenceNumber + 1) {
					Log("Connection Abort with reason: Remote requests too many packets");
					SendConnectionAbort(ConnectionAbortReason.OTHER);
					Close(ConnectionAbortReason.OTHER);
					return;
				}
				// Example: resuming at 15 and asking for 4 packets makes the window end at 18.
				awaitClearToSendAfterSequenceNumber = (byte)(nextSequenceNumber + clearToSendMessage.NumberOfPacketsToSend - 1);
				state = State.SENDING;
			}
			// Packets are sent after ctsLock is released.
			SendNextPacket();
		}

		public void ConnectionAbortReceived(J1939Message message)
		{
			Log($"Received {ControlByte.CONNECTION_ABORT} {message}");
			// Once closed, a repeated abort raises nothing.
			if (state == State.CLOSED) {
				return;
			}
			var abortMessage = new ConnectionAbortMessage();
			abortMessage.Read(message.Data);
			Close(abortMessage.AbortReason);
		}

		public override void Dispose()
		{
			// An unfinished transfer is aborted towards the remote and reported through Closed
			// before the timers are released.
			if (state != State.CLOSED) {
				SendConnectionAbort(ConnectionAbortReason.OTHER);
				Close(ConnectionAbortReason.OTHER);
			}
			state = State.CLOSED;
			holdConnectionOpenTimeout.Elapsed -= HoldConnectionOpenTimeoutElapsed;
			holdConnectionOpenTimeout.Dispose();
			clearToSendTimeout.Elapsed -= ClearToSendTimeoutElapsed;
			clearToSendTimeout.Dispose();
		}

		public void EndOfMessageAcknowledgeReceived(J1939Message message)
		{
			clearToSendTimeout.Stop();
			Log($"Received {ControlByte.END_OF_MESSAGE_ACKNOWLEDGE} {message}");
			// A late acknowledgement after closing is ignored; in any state other than waiting for
			// it, the acknowledgement throws.
			if (state == State.CLOSED) {
				return;
			}
			if (state != State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE) {
				ThrowInvalidState($"Did not expect to receive a {ControlByte.END_OF_MESSAGE_ACKNOWLEDGE}.",
					State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE);
			}
			var endOfMessageMessage = new EndOfMessageAcknowledgeMessage();
			endOfMessageMessage.Read(message.Data);
			// The acknowledgement must confirm the full byte length and packet count; a mismatch
			// aborts with OTHER, and a match closes without a reason, which reports success.
			if (endOfMessageMessage.TotalMessageLength != Payload.Length ||
				endOfMessageMessage.TotalNumberOfPackets != totalNumberOfPackets) {
				Log("Connection Abort with reason: NACK received");
				SendConnectionAbort(ConnectionAbortReason.OTHER);
				Close(ConnectionAbortReason.OTHER);
			} else {
				Close();
			}
		}

		public void RequestToSend(J1939Message message)
		{
			// Each connection sends only once, because only INITIAL accepts a request.
			if (state != State.INITIAL) {
				ThrowInvalidState("Invalid state when requesting to send.", State.INITIAL);
			}
			state = State.REQUESTING_TO_SEND;
			Payload = new DataUnit(message);
			var requestToSendMessage =
				new RequestToSendMessage(Client.Address, DestinationAddress, Payload.Pgn, Payload.Length, maxPacketCountPerCts);
			// The packet count is taken from the request itself, so the acknowledgement is checked
			// against the count that was announced.
			totalNumberOfPackets = requestToSendMessage.TotalNumberOfPackets;
			Log($"Sending {ControlByte.REQUEST_TO_SEND} {requestToSendMessage}");
			// The timer runs from before the send until a CTS stops it.
			clearToSendTimeout.Start();
			SendMessage(requestToSendMessage);
		}

		private void ClearToSendTimeoutElapsed(object sender, ElapsedEventArgs e)
		{
			Log($"Timeout: Clear to send message more then {CLEAR_TO_SEND_TIMEOUT_TIME.TotalMilliseconds} ms too late");
			SendConnectionAbort(ConnectionAbortReason.TIMEOUT);
			Close(ConnectionAbortReason.TIMEOUT);
		}

		private void Close(ConnectionAbortReason? abortReason = null)
		{
			// CLOSED is set first, so frames arriving afterwards return early.
			state = State.CLOSED;
			holdConnectionOpenTimeout.Stop();
			clearToSendTimeout.Stop();
			// Without a subscriber, closing only changes the state and stops the timers, and raises
			// nothing.
			if (Closed == null) {
				return;
			}
			// Rebuilt from the payload, so subscribers receive the whole message, with this
			// client's current address as source.
			var j1939Message = new J1939Message {
				Pgn = Payload.Pgn,
				Prio = 0,
				Data = Payload.Data,
				Src = Client.Address,
				Dest = DestinationAddress,
				Timestamp = DateTime.Now.Ticks,
				ProcessingPriority = default(MessageProcessingPriority),
			};
			J1939MessageSentEventArgs j1939MessageSentEventArgs;
			if (abortReason != null) {
				j1939MessageSentEventArgs = new J1939MessageSentEventArgs(j1939Message, (ConnectionAbortReason)abortReason);
			} else {
				j1939MessageSentEventArgs = new J1939MessageSentEventArgs(j1939Message);
			}
			Closed(this, j1939MessageSentEventArgs);
		}

		private void HoldConnectionOpenTimeoutElapsed(object sender, ElapsedEventArgs e)
		{
			Log($"Timeout: Client holds the connection for more then {HOLD_CONNECTION_OPEN_TIMEOUT_TIME.TotalMilliseconds} ms open.");
			SendConnectionAbort(ConnectionAbortReason.TIMEOUT);
			Close(ConnectionAbortReason.TIMEOUT);
		}

		private void SendNextPacket()
		{
			// The state changes before each send, so the loop ends right after the window's last
			// packet or the message's last one, with the timer already running; example: with 5
			// packets and a window ending at 3, it sends 1, 2 and 3 and leaves with
			// nextSequenceNumber at 4.
			while (state == State.SENDING) {
				var dataTransferMessage =
					DataTransferMessage.PacketFromBuffer(Client.Address, DestinationAddress, nextSequenceNumber, Payload.Data);
				Log($"Sending packet {nextSequenceNumber} {dataTransferMessage}");
				// The last-packet check comes first, so a window that ends at the final packet
				// waits for the acknowledgement rather than another CTS.
				if (nextSequenceNumber == totalNumberOfPackets) {
					state = State.WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE;
					clearToSendTimeout.Start();
				} else if (nextSequenceNumber == awaitClearToSendAfterSequenceNumber) {
					state = State.REQUESTING_TO_SEND;
					clearToSendTimeout.Start();
				}
				SendMessage(dataTransferMessage);
				nextSequenceNumber++;
			}
		}

		private void ThrowInvalidState(string message, State expectedState, params State[] alternateExpectedStates)
		{
			string expectedStateString;
			if (alternateExpectedStates.Length == 0) {
				expectedStateString = expectedState.ToString();
			} else {
				// With alternates, the text lists them first and ends with "or" and the expected
				// state.
				expectedStateString = $"{string.Join(", ", alternateExpectedStates)} " +
					$"or {expectedState}";
			}
			throw new J1939ClientException(J1939ClientException.KIND.TRANSPORT_INVALID_STATE,
				$"{message} Expected state {expectedStateString} but was {state}");
		}

		private enum State
		{
			INITIAL,
			REQUESTING_TO_SEND,
			SENDING,
			WAITING_FOR_END_OF_MESSAGE_ACKNOWLEDGE,
			CLOSED,
		}
	}
}
