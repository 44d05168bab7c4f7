using System;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// Attribute for providing a custom deserializer for a <see cref="IProtocolMessage"/> implementation. Each implementation of <see cref="IProtocolMessage"/> must include this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct)]
    internal sealed class MessageDeserializerAttribute : Attribute
    {
        private static readonly Type TYPE_MESSAGE_DESERIALIZER = typeof(IMessageDeserializer<>);

        /// <summary>
        /// The message deserializer type
        /// </summary>
        public Type Type { get; }

        /// <summary>
        /// Initializes an instance of <see cref="MessageDeserializerAttribute"/>
        /// </summary>
        /// <param name="type">The message deserializer type</param>
        /// <exception cref="ArgumentNullException">If <paramref name="type"/> is null</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="type"/> does not implement the message deserializer interface</exception>
        public MessageDeserializerAttribute(Type type)
        {
            // Validation runs when the attribute is constructed, which happens on reflection
            // access to it rather than at compile time.
            this.Type = type ?? throw new ArgumentNullException(nameof(type));
            // Checks only that some closed form of the generic interface is implemented; the
            // message type argument is checked in Create.
            if (!type.Implements(TYPE_MESSAGE_DESERIALIZER))
            {
                throw new InvalidOperationException($"Invalid implementation of message type: The referenced message deserializer type {Type.FullName} does not implement {TYPE_MESSAGE_DESERIALIZER.Name}");
            }
        }

        /// <summary>
        /// Creates the referenced instance of the deserializer
        /// </summary>
        /// <typeparam name="T">The message type that is expected from the deserializer</typeparam>
        /// <returns>The deserializer</returns>
        public IMessageDeserializer<T> Create<T>()
            where T : struct
        {
            try
            {
                // The cast fails when the deserializer is for a different message type than T.
                if (!(Activator.CreateInstance(this.Type) is IMessageDeserializer<T> retval))
                {
                    throw new InvalidOperationException($"Invalid implementation of message type {typeof(T).FullName}: The referenced message deserializer type {this.Type.FullName} does not implement IMessageDeserializer");
                }

                return retval;
            }
            catch (Exception exception)
            {
                // Every failure, including the mismatch thrown just above, is rethrown as
                // InvalidOperationException with this wording.
                throw new InvalidOperationException($"Invalid implementation of message type {typeof(T).FullName}: The referenced message deserializer type {this.Type.FullName} can't be created. Is there a public, parameterless constructor?", exception);
            }
        }
    }
}
