using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Reflection;
using Selviria.IoM.ProductDatabase.Protocol.Messages;
using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// Serializes messages through <see cref="ISerializableMessage"/> and deserializes them with the
    /// deserializer their <see cref="MessageDeserializerAttribute"/> names.
    /// </summary>
    internal sealed class ProtocolMessageConverter : IProtocolMessageConverter
    {
        private readonly ConcurrentDictionary<Type, object> deserializers = new();

        public IMemoryOwner<byte> Serialize<T>(T value) where T : struct, IProtocolMessage
        {
            // The constraint only demands IProtocolMessage, so serializability is checked at run
            // time. The type check boxes the struct.
            if (value is not ISerializableMessage message)
            {
                throw new InvalidOperationException($"Invalid implementation of message type {typeof(T).FullName}: it does not implement {nameof(ISerializableMessage)}");
            }

            // The caller owns the returned buffer and must dispose it to give the array back to
            // the pool.
            var owner = new PooledBytes(message.Length);
            message.SerializeTo(new ByteWriter(owner.Memory));
            return owner;
        }

        public T Deserialize<T>(ReadOnlyMemory<byte> input) where T : struct, IProtocolMessage
        {
            // The deserializer is looked up by reflection once per message type and then cached.
            // Under concurrent first use, GetOrAdd may run the factory more than once but keeps
            // one result.
            var deserializer = (IMessageDeserializer<T>)deserializers.GetOrAdd(typeof(T), type =>
                (type.GetCustomAttribute<MessageDeserializerAttribute>()
                    ?? throw new InvalidOperationException($"Invalid implementation of message type {type.FullName}: it has no {nameof(MessageDeserializerAttribute)}")).Create<T>());

            return deserializer.DeserializeFrom(new ByteReader(input));
        }

        /// <summary>
        /// A rented array seen as exactly the requested number of bytes.
        /// </summary>
        private sealed class PooledBytes : IMemoryOwner<byte>
        {
            private byte[]? array;

            public PooledBytes(int length)
            {
                // Rent may return a longer array. Slicing Memory to length hides the extra bytes.
                array = ArrayPool<byte>.Shared.Rent(length);
                Memory = array.AsMemory(0, length);
            }

            public Memory<byte> Memory { get; }

            public void Dispose()
            {
                // Clearing the field makes a second Dispose do nothing. Returning the array twice
                // could hand it to two renters at once.
                if (array != null)
                {
                    ArrayPool<byte>.Shared.Return(array);
                    array = null;
                }
            }
        }
    }
}
