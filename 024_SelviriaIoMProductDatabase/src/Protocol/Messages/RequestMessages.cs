using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol.Messages
{
    /// <summary>
    /// Asks for the number of product databases; answered by <see cref="MessageNumberOfDatabases"/>.
    /// </summary>
    [MessageDeserializer(typeof(Deserializer))]
    internal readonly record struct MessageGetNumberOfDatabases : ISerializableMessage
    {
        /// <summary>
        /// This request carries no data after the multiplexer.
        /// </summary>
        public Multiplexer Multiplexer => Multiplexer.GET_NUMBER_OF_DATABASES;
        public int Length => Frame.LENGTH;

        public void SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WritePadding(1);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageGetNumberOfDatabases>
        {
            /// <summary>
            /// Nothing is read, because the message has no fields.
            /// </summary>
            public MessageGetNumberOfDatabases DeserializeFrom(IByteReader input) => new();
        }
    }

    /// <summary>
    /// Asks for one database, named by its id with product 0; answered by <see cref="MessageDatabaseInformation"/>.
    /// </summary>
    [MessageDeserializer(typeof(ProductRequestDeserializer<MessageGetDatabaseInformation>))]
    internal readonly record struct MessageGetDatabaseInformation(QualifiedProductId DatabaseId) : IProductRequest<MessageGetDatabaseInformation>
    {
        public Multiplexer Multiplexer => Multiplexer.GET_DATABASE_INFORMATION;
        /// <summary>
        /// Mapping DatabaseId to ProductId lets the shared product request layout write and read
        /// the database id.
        /// </summary>
        QualifiedProductId IProductRequest<MessageGetDatabaseInformation>.ProductId => DatabaseId;
        /// <summary>
        /// ProductRequestDeserializer uses this to rebuild the request from its id byte.
        /// </summary>
        public static MessageGetDatabaseInformation Create(QualifiedProductId id) => new(id);
    }

    /// <summary>
    /// Answered by <see cref="MessageProductInformation"/>.
    /// </summary>
    [MessageDeserializer(typeof(ProductRequestDeserializer<MessageGetProductInformation>))]
    internal readonly record struct MessageGetProductInformation(QualifiedProductId ProductId) : IProductRequest<MessageGetProductInformation>
    {
        public Multiplexer Multiplexer => Multiplexer.GET_PRODUCT_INFORMATION;
        public static MessageGetProductInformation Create(QualifiedProductId id) => new(id);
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
            // The id goes on the wire as a single byte, directly after the multiplexer.
            output.WriteByte((byte)ProductId);
            // The key follows as two bytes, in the byte order of IByteWriter.
            output.WriteUInt16(Key);
            output.WritePadding(4);
        }

        internal sealed class Deserializer : IMessageDeserializer<MessageGetProductValue>
        {
            /// <summary>
            /// C# evaluates arguments left to right, so the id byte is read before the key,
            /// matching SerializeTo.
            /// </summary>
            public MessageGetProductValue DeserializeFrom(IByteReader input) => new((QualifiedProductId)input.SkipMultiplexer().ReadByte(), input.ReadUInt16());
        }
    }

    /// <summary>
    /// Answered by one <see cref="MessageProductValue"/> per property of the product.
    /// </summary>
    [MessageDeserializer(typeof(ProductRequestDeserializer<MessageGetAllProductValues>))]
    internal readonly record struct MessageGetAllProductValues(QualifiedProductId ProductId) : IProductRequest<MessageGetAllProductValues>
    {
        public Multiplexer Multiplexer => Multiplexer.GET_ALL_PRODUCT_VALUES;
        public static MessageGetAllProductValues Create(QualifiedProductId id) => new(id);
    }

    /// <summary>
    /// Answered by <see cref="MessageAcknowledgement"/>.
    /// </summary>
    [MessageDeserializer(typeof(ProductRequestDeserializer<MessageDeleteProduct>))]
    internal readonly record struct MessageDeleteProduct(QualifiedProductId ProductId) : IProductRequest<MessageDeleteProduct>
    {
        public Multiplexer Multiplexer => Multiplexer.DELETE_PRODUCT;
        public static MessageDeleteProduct Create(QualifiedProductId id) => new(id);
    }

    /// <summary>
    /// Makes the product the active one of its database; answered by <see cref="MessageAcknowledgement"/>.
    /// </summary>
    [MessageDeserializer(typeof(ProductRequestDeserializer<MessageSetActiveProductNumber>))]
    internal readonly record struct MessageSetActiveProductNumber(QualifiedProductId ProductId) : IProductRequest<MessageSetActiveProductNumber>
    {
        public Multiplexer Multiplexer => Multiplexer.SET_ACTIVE_PRODUCT_ID;
        public static MessageSetActiveProductNumber Create(QualifiedProductId id) => new(id);
    }

    /// <summary>
    /// The layout the requests naming only a product (or database) share: multiplexer, id, padding.
    /// </summary>
    internal interface IProductRequest<TSelf> : ISerializableMessage where TSelf : struct, IProductRequest<TSelf>
    {
        QualifiedProductId ProductId { get; }

        /// <summary>
        /// Being static abstract lets the generic deserializer construct TSelf from the id without
        /// reflection.
        /// </summary>
        static abstract TSelf Create(QualifiedProductId id);

        /// <summary>
        /// Every product request takes one fixed frame, whatever it writes.
        /// </summary>
        int ISerializableMessage.Length => Frame.LENGTH;

        /// <summary>
        /// Shared layout: multiplexer, one id byte, then padding. The implementing structs add no
        /// fields of their own.
        /// </summary>
        void ISerializableMessage.SerializeTo(IByteWriter output)
        {
            output.WriteByte((byte)Multiplexer);
            output.WriteByte((byte)ProductId);
            output.WritePadding(2);
        }
    }

    /// <summary>
    /// One deserializer serves every request that has the shared layout. The type argument picks
    /// which record Create builds.
    /// </summary>
    internal sealed class ProductRequestDeserializer<T> : IMessageDeserializer<T> where T : struct, IProductRequest<T>
    {
        /// <summary>
        /// Only the id byte after the multiplexer is read; the padding is ignored.
        /// </summary>
        public T DeserializeFrom(IByteReader input) => T.Create((QualifiedProductId)input.SkipMultiplexer().ReadByte());
    }
}
