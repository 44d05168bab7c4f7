/*
 * Base for transport-protocol connections to one named destination. It resolves the destination's
 * address through the lookup, sends typed messages through the client, logs under a per-connection
 * tag, and can send a connection-abort message for the current payload.
 */
using DalroDex;
using RalroRex.TransportProtocol.Messages;
using System;

namespace RalroRex.TransportProtocol
{
    public abstract class ConnectionBase : IDisposable
    {
        private readonly ILogger logger;
        private readonly string tag;
        private readonly IClientAddressLookup addressLookup;

        protected IJ1939Client Client { get; }
        protected J1939Name DestinationName { get; }

        /// <summary>
        /// Looked up on every read rather than cached, so it always follows the lookup's current
        /// name-to-address mapping.
        /// </summary>
        protected byte DestinationAddress
        {
            get
            {
                return addressLookup.AddressForName(DestinationName);
            }
        }

        protected DataUnit Payload { get; set; }

        protected ConnectionBase(ILogger logger, IJ1939Client client, IClientAddressLookup addressLookup, J1939Name destinationName)
        {
            this.logger = logger;
            // The tag uses the concrete subclass name, so a subclass X connecting to name N logs
            // as "X(N)".
            tag = string.Format("{0}({1})", GetType().Name, destinationName); ;
            this.addressLookup = addressLookup;
            Client = client;
            DestinationName = destinationName;
        }

        protected void SendMessage(ITypedMessage message)
        {
            Client.SendMessage(message.ToJ1939Message());
        }

        protected void Log(string message)
        {
            logger.Debug(tag, message);
        }

        protected void SendConnectionAbort(ConnectionManagement.ConnectionAbortReason reason)
        {
            // The PGN comes from the current Payload, so subclasses should set Payload before
            // sending an abort.
            var response = new ConnectionAbortMessage(Client.Address, DestinationAddress, Payload.Pgn, reason);
            SendMessage(response);
        }

        public virtual void Dispose()
        {
        }
    }
}
