/*
 * Sends protocol messages over the connection. It can send them without waiting, send a request
 * and await a typed response, or wait for an unsolicited message of a given type. For is the
 * fluent entry point for building a request.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol {
	internal interface IConnection {
		RequestBuilder<TResponse> For<TResponse>() where TResponse : struct, IProtocolMessage;
		Task<TResponse> Request<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken = default) where TRequest : struct, IProtocolMessage where TResponse : struct, IProtocolMessage;
		Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : struct, IProtocolMessage;
		Task<T> ExpectMessage<T>(CancellationToken cancellationToken = default) where T : struct, IProtocolMessage;
	}
}
