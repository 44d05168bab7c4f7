using Selviria.IoM.ProductDatabase.Protocol.Messages;
using System;
using System.Collections.Generic;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// The route multiplexer to target a specific message handler for a given serialized message.
    /// </summary>
    internal static class Multiplexers
    {
        /// <summary>
        /// Every message type used with For, Request or ExpectMessage needs an entry here, or those
        /// calls throw CommunicationException.
        /// </summary>
        private static readonly Dictionary<Type, Multiplexer> MAP = new()
        {
            { typeof(MessageAcknowledgement), Multiplexer.ACKNOWLEDGEMENT },
            { typeof(MessageDatabaseInformation), Multiplexer.DATABASE_INFORMATION },
            { typeof(MessageDeleteProduct), Multiplexer.DELETE_PRODUCT },
            { typeof(MessageGetAllProductValues), Multiplexer.GET_ALL_PRODUCT_VALUES },
            { typeof(MessageGetDatabaseInformation), Multiplexer.GET_DATABASE_INFORMATION },
            { typeof(MessageGetNumberOfDatabases), Multiplexer.GET_NUMBER_OF_DATABASES },
            { typeof(MessageGetProductInformation), Multiplexer.GET_PRODUCT_INFORMATION },
            { typeof(MessageGetProductValue), Multiplexer.GET_PRODUCT_VALUE },
            { typeof(MessageNumberOfDatabases), Multiplexer.NUMBER_OF_DATABASES },
            { typeof(MessageProductInformation), Multiplexer.PRODUCT_INFORMATION },
            { typeof(MessageProductValue), Multiplexer.PRODUCT_VALUE },
            { typeof(MessageSetActiveProductNumber), Multiplexer.SET_ACTIVE_PRODUCT_ID },
            { typeof(MessageStatusClient), Multiplexer.STATUS_CLIENT },
            { typeof(MessageStatusServer), Multiplexer.STATUS_SERVER },
        };

        /// <summary>
        /// Tries to parse a multiplexer from the given value.
        /// </summary>
        /// <param name="value">The byte value to parse</param>
        /// <param name="multiplexer">The resulting multiplexer, "garbage" if result is false</param>
        /// <returns>true if successful, false if the <paramref name="value"/> isn't a defined multiplexer</returns>
        public static bool TryParse(byte value, out Multiplexer multiplexer)
        {
            // The cast happens before the check, so the out value holds the raw byte even when the
            // method returns false.
            multiplexer = (Multiplexer)value;

            // The byte is passed as the value, which requires the enum's underlying type to be
            // byte; another underlying type makes IsDefined throw.
            return Enum.IsDefined(typeof(Multiplexer), value);
        }

        /// <summary>
        /// Gets the multiplexer for the given protocol message
        /// </summary>
        /// <typeparam name="T">The type of the protocol message</typeparam>
        /// <returns>the multiplexer</returns>
        /// <exception cref="CommunicationException">If the protocol message type is not known in this version of the IoM app framework</exception>
        public static Multiplexer For<T>()
            where T : struct, IProtocolMessage
        {
            if (!MAP.TryGetValue(typeof(T), out var multiplexer))
            {
                throw new CommunicationException($"Unable to get multiplexer for unknown message type {typeof(T).FullName}");
            }

            return multiplexer;
        }
    }
}
