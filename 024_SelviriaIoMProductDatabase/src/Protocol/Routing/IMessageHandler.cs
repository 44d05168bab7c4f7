/*
 * Returns whether the handler processed the given message.
 */
namespace Selviria.IoM.ProductDatabase.Protocol.Routing {
	internal interface IMessageHandler {
		bool Handle<T>(IMessageContext<T> context, Multiplexer multiplexer, T message);
	}
}
