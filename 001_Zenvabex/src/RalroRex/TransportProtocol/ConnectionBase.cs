/*
 * Abstract base for a J1939 transport-protocol connection to one named peer. It holds the client,
 * network manager and name-to-address lookup for derived connection classes. Derived classes send
 * typed messages through the client and can send an abort tagged with the current payload's PGN.
 * It also provides tagged debug logging and a dispose hook.
 */
using System;
using System.Threading.Tasks;
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using RalroRex.TransportProtocol.Messages;

namespace RalroRex.TransportProtocol
{
    public abstract class ConnectionBase : IDisposable
    {
        private readonly IClientAddressLookup addressLookup;
        private readonly ILogger logger;
        private readonly string tag;

        protected ConnectionBase(ILogger logger, IJ1939BaseClient client, IClientAddressLookup addressLookup,
            J1939Name destinationName, IJ1939NetworkManager j1939NetworkManager)
        {
            J1939NetworkManager = j1939NetworkManager;
            this.logger = logger;
            // Uses the runtime derived type name, so log lines from different connection kinds and
            // peers can be told apart.
            tag = $"{GetType().Name}({destinationName})";
            this.addressLookup = addressLookup;
            Client = client;
            DestinationName = destinationName;
        }

        protected IJ1939BaseClient Client { get; }
        /// <summary>
        /// Resolved through the lookup on every read rather than cached, so later messages use the
        /// name's current address.
        /// </summary>
        protected byte DestinationAddress => addressLookup.AddressForName(DestinationName);
        protected J1939Name DestinationName { get; }
        protected IJ1939NetworkManager J1939NetworkManager { get; private set; }
        protected DataUnit Payload { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here; derived classes override this to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposeAll)
        {
        }

        protected void Log(string message)
        {
            logger.Debug(tag, message, LoggerType.Stack);
        }

        protected async Task SendConnectionAbortAsync(ConnectionManagement.ConnectionAbortReason reason)
        {
            // Payload must be set before an abort is sent, because its PGN tells the peer which
            // transfer is being cancelled. The connection ends whether or not the abort goes out,
            // so a failed send is logged and does not escape to the async void callers.
            try
            {
                var abortMessage = new ConnectionAbortMessage(J1939NetworkManager.ClientInfo.Address, DestinationAddress,
                    Payload.Pgn, reason);
                await SendMessageAsync(abortMessage).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log($"Sending the connection abort failed: {e.Message}");
            }
        }

        protected async Task SendMessageAsync(ITypedMessage message)
        {
            // Unlike the abort path, send failures here reach the caller.
            await Client.SendMessageAsync(message.ToJ1939Message()).ConfigureAwait(false);
        }
    }
}
