/*
 * Turns protocol messages into J1939 frames and back. Sending serializes through the protocol
 * converter and addresses the frame from the client's current address to the configured remote
 * address, using CanConnection's PGN and priority. Receiving deserializes the whole data array,
 * and the multiplexer comes from the first data byte alone. The configuration section is fetched
 * once at construction.
 */
using System;
using System.Buffers;
using System.Linq;
using Zenvabex.API.J1939;
using Selviria.IoM.AppFramework.CAN;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol.CAN;

internal sealed class J1939MessageConverter : IMessageConverter<J1939Message>
{
    private readonly IProductDatabaseConfigurationSection configuration;
    private readonly IJ1939 client;
    private readonly IProtocolMessageConverter converter;

    public J1939MessageConverter(IConfigurationCollection configuration, IJ1939 client, IProtocolMessageConverter converter)
    {
        this.configuration = configuration.GetSection<IProductDatabaseConfigurationSection>();
        this.client = client;
        this.converter = converter;
    }

    public J1939Message ForProtocolMessage<TProtocolMessage>(TProtocolMessage request)
        where TProtocolMessage : struct, IProtocolMessage
    {
        using IMemoryOwner<byte> serialized = this.converter.Serialize(request);
        // The bytes are copied into a new array because the serialized buffer is disposed when
        // this method returns.
        byte[] bytes = serialized.Memory.ToArray();
        // The local address is read on each call, so a changed client address shows up in the next
        // frame.
        return new()
        {
            Src = this.client.ClientInfo.Address,
            Dest = this.configuration.RemoteAddress,
            Pgn = CanConnection.MESSAGE_PGN,
            Prio = CanConnection.MESSAGE_PRIORITY,
            Data = bytes,
        };
    }

    public TProtocolMessage ProtocolMessageFrom<TProtocolMessage>(J1939Message message)
        where TProtocolMessage : struct, IProtocolMessage => this.converter.Deserialize<TProtocolMessage>(message.Data);

    /// <summary>
    /// An empty Data array would throw here; CanConnection's incoming filter rejects empty
    /// payloads.
    /// </summary>
    public bool TryParseMultiplexerFor(J1939Message message, out Multiplexer multiplexer) => Multiplexers.TryParse(message.Data[0], out multiplexer);
}
