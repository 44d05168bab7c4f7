/*
 * Shared state that message handlers receive: connection, converter, pending expectations and
 * request/response pairing.
 */
using System;
using Selviria.IoM.AppFramework.Core.Threading.Exchange;

namespace Selviria.IoM.ProductDatabase.Protocol.Routing {
	internal interface IMessageContext<T> : IDisposable {
		IConnection Connection { get; }
		IMessageConverter<T> Converter { get; }
		IExpectedMessageCollection<T> ExpectedMessages { get; }
		RequestResponsePairController<T, MultiplexedResponse<T>> Responses { get; }
	}
}
