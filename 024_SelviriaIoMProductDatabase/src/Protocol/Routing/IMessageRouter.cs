/*
 * A handler that forwards messages to a managed set of handlers.
 */
namespace Selviria.IoM.ProductDatabase.Protocol.Routing {
	internal interface IMessageRouter : IMessageHandler {
		void Add(IMessageHandler item);
		bool Contains(IMessageHandler item);
		bool Remove(IMessageHandler item);
	}
}
