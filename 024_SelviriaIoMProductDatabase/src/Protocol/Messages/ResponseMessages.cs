using System;
using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol.Messages
{
    /// <summary>
    /// This answers MessageGetNumberOfDatabases, with the count in the byte after the multiplexer.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageNumberOfDatabases(byte Count) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.NUMBER_OF_DATABASES;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte(Count);
            output.WritePadding(2);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageNumberOfDatabases>
        {
            public MessageNumberOfDatabases DeserializeFrom(IByteReader input) => new(input.SkipMultiplexer().ReadByte());
        }
    }

    /// <summary>
    /// PossibleProductCount is the number of product slots of the database, not the products present.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageDatabaseInformation(QualifiedProductId DatabaseId, ushort PossibleProductCount) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.DATABASE_INFORMATION;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)DatabaseId);
            // The slot count takes two bytes after the id.
            output.WriteUInt16(PossibleProductCount);
            output.WritePadding(4);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageDatabaseInformation>
        {
            /// <summary>
            /// Arguments are evaluated left to right, so the id is read before the count, as
            /// written.
            /// </summary>
            public MessageDatabaseInformation DeserializeFrom(IByteReader input) => new((QualifiedProductId)input.SkipMultiplexer().ReadByte(), input.ReadUInt16());
        }
    }

    /// <summary>
    /// This answers MessageGetProductInformation: id, property count, then status.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageProductInformation(QualifiedProductId ProductId, ushort PropertyCount, ProductStatus Status) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.PRODUCT_INFORMATION;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)ProductId);
            output.WriteUInt16(PropertyCount);
            // Status goes as one byte. The enum cast does not check the value, so an unnamed
            // status passes through as it is, both ways.
            output.WriteByte((byte)Status);
            output.WritePadding(5);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageProductInformation>
        {
            public MessageProductInformation DeserializeFrom(IByteReader input) => new((QualifiedProductId)input.SkipMultiplexer().ReadByte(), input.ReadUInt16(), (ProductStatus)input.ReadByte());
        }
    }

    /// <summary>
    /// One property of a product, sent both ways: as the answer to a read, and to set the value. Its
    /// length follows the payload, so it is the one message that may span several frames.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageProductValue(QualifiedProductId ProductId, ushort Key, ReadOnlyMemory<byte> Payload) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.PRODUCT_VALUE;
        /// <summary>
        /// There are four header bytes: multiplexer, id and two key bytes. A 10-byte payload gives
        /// 14; an empty payload gives 4.
        /// </summary>
        public int Length => 4 + Payload.Length;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)ProductId);
            output.WriteUInt16(Key);
            // No padding follows. The payload runs to the end of the message.
            output.WriteBytes(Payload.Span);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageProductValue>
        {
            /// <summary>
            /// ReadToEnd takes every byte after the key as the payload. Trailing bytes in the input
            /// would become part of the value.
            /// </summary>
            public MessageProductValue DeserializeFrom(IByteReader input) => new((QualifiedProductId)input.SkipMultiplexer().ReadByte(), input.ReadUInt16(), input.ReadToEnd());
        }
    }

    /// <summary>
    /// The answer to a request that returns no data: Acknowledged names the request, Response its result.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageAcknowledgement(Multiplexer Acknowledged, AcknowledgementCode Response) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.ACKNOWLEDGEMENT;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)Acknowledged);
            output.WriteByte((byte)Response);
            output.WritePadding(3);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageAcknowledgement>
        {
            /// <summary>
            /// The first byte after the multiplexer is the multiplexer of the acknowledged request.
            /// </summary>
            public MessageAcknowledgement DeserializeFrom(IByteReader input) => new((Multiplexer)input.SkipMultiplexer().ReadByte(), (AcknowledgementCode)input.ReadByte());
        }
    }
}
