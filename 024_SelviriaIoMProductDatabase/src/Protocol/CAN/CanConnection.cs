/*
 * Specializes the generic connection for J1939 messages, passing one client for both of the first
 * two base arguments and deciding which incoming frames to handle.
 */
using Zenvabex.API.J1939;
using Selviria.IoM.AppFramework.CAN;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.ProductDatabase.Protocol.Routing;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.ProductDatabase.Protocol.CAN;

internal sealed class CanConnection : Connection<J1939Message>
{
    /// <summary>
    /// J1939MessageConverter stamps outgoing frames with this PGN and priority.
    /// </summary>
    public const ushort MESSAGE_PGN = 0x4B00;
    public const byte MESSAGE_PRIORITY = 0x7;

    public CanConnection(
        IJ1939 client,
        J1939MessageConverter converter,
        IConfigurationCollection configurationCollection,
        IExpectedMessageCollection<J1939Message> expectedMessages,
        IMessageRouter router,
        ILoggerFactory logger) : base(client, client, converter, configurationCollection, expectedMessages, router, logger) { }

    /// <summary>
    /// A frame is handled only with a matching PGN, the configured remote source address and a
    /// non-empty payload; TryParseMultiplexerFor reads Data[0] without a length check.
    /// </summary>
    protected override bool ShouldHandleIncoming(J1939Message message) => message.Pgn == MESSAGE_PGN && message.Src == this.Configuration.RemoteAddress && message.Data.Length != 0;
}
