using Selviria.IoM.AppFramework.Core.Threading.Exchange;

namespace Selviria.IoM.ProductDatabase.Protocol.Routing
{
    /// <summary>
    /// Bundles what a handler needs for one connection: the converter, the registered waits and the
    /// pending request and response pairs.
    /// </summary>
    internal sealed class MessageContext<T> : IMessageContext<T>
    {
        public MessageContext(IConnection connection, IMessageConverter<T> converter, IExpectedMessageCollection<T> expectedMessages, RequestResponsePairController<T, MultiplexedResponse<T>> responses)
        {
            Connection = connection;
            Converter = converter;
            ExpectedMessages = expectedMessages;
            Responses = responses;
        }

        public IConnection Connection { get; }
        public IMessageConverter<T> Converter { get; }
        public IExpectedMessageCollection<T> ExpectedMessages { get; }
        public RequestResponsePairController<T, MultiplexedResponse<T>> Responses { get; }

        /// <summary>
        /// Fails the requests still waiting for a response.
        /// </summary>
        public void Dispose() => Responses.Dispose();
    }
}
