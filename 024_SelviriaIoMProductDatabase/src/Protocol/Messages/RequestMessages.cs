using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol.Messages
{
    /// <summary>
    /// Asks for the number of product databases; answered by <see cref="MessageNumberOfDatabases"/>.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageGetNumberOfDatabases : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.GET_NUMBER_OF_DATABASES;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WritePadding(1);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageGetNumberOfDatabases>
        {
            public MessageGetNumberOfDatabases DeserializeFrom(IByteReader input) => new();
        }
    }

    /// <summary>
    /// Asks for one database, named by its id with product 0; answered by <see cref="MessageDatabaseInformation"/>.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageGetDatabaseInformation(QualifiedProductId DatabaseId) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.GET_DATABASE_INFORMATION;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output) => ProductRequest.Write(output, Multiplexer, DatabaseId);

        internal sealed class Deserializer : IMessageDeserializer<MessageGetDatabaseInformation>
        {
            public MessageGetDatabaseInformation DeserializeFrom(IByteReader input) => new(ProductRequest.Read(input));
        }
    }

    /// <summary>
    /// Answered by <see cref="MessageProductInformation"/>.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageGetProductInformation(QualifiedProductId ProductId) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.GET_PRODUCT_INFORMATION;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output) => ProductRequest.Write(output, Multiplexer, ProductId);

        internal sealed class Deserializer : IMessageDeserializer<MessageGetProductInformation>
        {
            public MessageGetProductInformation DeserializeFrom(IByteReader input) => new(ProductRequest.Read(input));
        }
    }

    /// <summary>
    /// Answered by one <see cref="MessageProductValue"/> for the key.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageGetProductValue(QualifiedProductId ProductId, ushort Key) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.GET_PRODUCT_VALUE;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)ProductId);
            output.WriteUInt16(Key);
            output.WritePadding(4);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageGetProductValue>
        {
            public MessageGetProductValue DeserializeFrom(IByteReader input) => new((QualifiedProductId)input.SkipMultiplexer().ReadByte(), input.ReadUInt16());
        }
    }

    /// <summary>
    /// Answered by one <see cref="MessageProductValue"/> per property of the product.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageGetAllProductValues(QualifiedProductId ProductId) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.GET_ALL_PRODUCT_VALUES;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output) => ProductRequest.Write(output, Multiplexer, ProductId);

        internal sealed class Deserializer : IMessageDeserializer<MessageGetAllProductValues>
        {
            public MessageGetAllProductValues DeserializeFrom(IByteReader input) => new(ProductRequest.Read(input));
        }
    }

    /// <summary>
    /// Answered by <see cref="MessageAcknowledgement"/>.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageDeleteProduct(QualifiedProductId ProductId) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.DELETE_PRODUCT;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output) => ProductRequest.Write(output, Multiplexer, ProductId);

        internal sealed class Deserializer : IMessageDeserializer<MessageDeleteProduct>
        {
            public MessageDeleteProduct DeserializeFrom(IByteReader input) => new(ProductRequest.Read(input));
        }
    }

    /// <summary>
    /// Makes the product the active one of its database; answered by <see cref="MessageAcknowledgement"/>.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageSetActiveProductNumber(QualifiedProductId ProductId) : ISerializableMessage
    {
        public Multiplexer Multiplexer => Multiplexer.SET_ACTIVE_PRODUCT_ID;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output) => ProductRequest.Write(output, Multiplexer, ProductId);

        internal sealed class Deserializer : IMessageDeserializer<MessageSetActiveProductNumber>
        {
            public MessageSetActiveProductNumber DeserializeFrom(IByteReader input) => new(ProductRequest.Read(input));
        }
    }

    /// <summary>
    /// The layout the requests naming only a product share: multiplexer, product id, padding.
    /// </summary>
    internal static class ProductRequest
    {
        public static void Write(IByteWriter output, Multiplexer multiplexer, QualifiedProductId id)
        {
            output.WriteByte((byte)multiplexer);
            output.WriteByte((byte)id);
            output.WritePadding(2);
        }

        public static QualifiedProductId Read(IByteReader input) => (QualifiedProductId)input.SkipMultiplexer().ReadByte();
    }
}
