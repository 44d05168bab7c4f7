using Selviria.IoM.ProductDatabase.Participants;
using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol.Messages
{
    /// <summary>
    /// The client's status: readiness, then the active product id of each database in turn, 0xFF for
    /// none, in the bytes of the frame left.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageStatusClient(ClientStatus Status, ActiveProductIds ActiveProductIds) : ISerializableMessage
    {
        /// <summary>
        /// This is the frame minus the multiplexer byte and the status byte. Each remaining byte
        /// holds one database, database 0 first.
        /// </summary>
        private const int DATABASE_COUNT = Frame.LENGTH - 2;

        public MessageStatusClient(IClientInfo info)
            : this(info.Status, info.ActiveProductIds)
        {
        }

        public Multiplexer Multiplexer => Multiplexer.STATUS_CLIENT;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)Status);
            for (byte database = 0; database < DATABASE_COUNT; ++database)
            {
                // A database with no active product is sent as 0xFF. An actual product id of 255
                // would therefore read the same as none.
                output.WriteByte(ActiveProductIds.ForDatabase(database) ?? byte.MaxValue);
            }
        }

        public ClientInfo ToInfo() => new(Status, ActiveProductIds);

        internal sealed class Deserializer : IMessageDeserializer<MessageStatusClient>
        {
            public MessageStatusClient DeserializeFrom(IByteReader input)
                => new((ClientStatus)input.SkipMultiplexer().ReadByte(), new ActiveProductIds(input.ReadToEnd().ToArray()));
        }
    }

    /// <summary>
    /// The server's status: its type, whether it has data for the client, and the age of its last
    /// connectivity in seconds (see <see cref="ConnectionAge"/>).
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageStatusServer(ServerType Type, DataAvailabilityStatus DataStatus, ushort ConnectionAge) : ISerializableMessage
    {
        public MessageStatusServer(IServerInfo info)
            : this(info.Type, info.DataStatus, Protocol.ConnectionAge.FromLastConnectivityAt(info.LastConnectivityAt))
        {
        }

        public Multiplexer Multiplexer => Multiplexer.STATUS_SERVER;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)Type);
            output.WriteByte((byte)DataStatus);
            output.WriteUInt16(ConnectionAge);
            output.WritePadding(5);
        }

        /// <summary>
        /// The received age is turned back into a time of last connectivity.
        /// </summary>
        public ServerInfo ToInfo() => new(Type, DataStatus, Protocol.ConnectionAge.ToLastConnectivityAt(ConnectionAge));

        internal sealed class Deserializer : IMessageDeserializer<MessageStatusServer>
        {
            public MessageStatusServer DeserializeFrom(IByteReader input)
                => new((ServerType)input.SkipMultiplexer().ReadByte(), (DataAvailabilityStatus)input.ReadByte(), input.ReadUInt16());
        }
    }
}
