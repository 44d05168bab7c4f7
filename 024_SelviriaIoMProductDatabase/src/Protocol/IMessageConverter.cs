/*
 * Translates between typed protocol messages and a transport message type. It can also read the
 * multiplexer byte from a transport message without fully decoding it. The router uses that byte
 * to decide which handler gets the message.
 */
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol {
	internal interface IMessageConverter<TMessage> {
		TMessage ForProtocolMessage<TProtocolMessage>(TProtocolMessage request) where TProtocolMessage : struct, IProtocolMessage;
		TProtocolMessage ProtocolMessageFrom<TProtocolMessage>(TMessage message) where TProtocolMessage : struct, IProtocolMessage;
		bool TryParseMultiplexerFor(TMessage message, out Multiplexer multiplexer);
	}
}
