/*
 * Sends typed product database protocol messages over a writer and routes replies and other
 * incoming messages through a shared message context. The constructor builds that context from the
 * converter, the expected-message collection and a request/response controller that calls back
 * into this class's explicit IRequestDispatcher.Send. Request converts a typed struct to T, sends
 * it through the controller, checks the reply's multiplexer and converts the payload back. Send
 * only writes. ExpectMessage registers an ExpectedMessage whose callback completes a future. Each
 * received message passes the subclass filter, then multiplexer parsing, then the router.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;
using Selviria.IoM.AppFramework.Core.Threading;
using Selviria.IoM.AppFramework.Core.Threading.Exchange;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.IoM.ProductDatabase.Protocol.Messages;
using Selviria.IoM.ProductDatabase.Protocol.Routing;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// Interface to send and receive product database messages. The actual message types are provided by the underlying sub-implemenations.
    /// </summary>
    /// <typeparam name="T">The type containing the actual product database protocol messages</typeparam>
    internal abstract class Connection<T> : SafeDisposable, IConnection, IRequestDispatcher<T, MultiplexedResponse<T>>
    {
        private readonly ILogger logger;
        private readonly IWriter<T> writer;
        private readonly IReceiver<MessageEventArgs<T>> receiver;
        private readonly IMessageRouter router;
        /// <summary>
        /// Bundles converter, expected messages and the response controller, and is handed to the
        /// router with every incoming message.
        /// </summary>
        private readonly IMessageContext<T> context;

        /// <summary>
        /// Gets the configuration section of this connection.
        /// </summary>
        protected IProductDatabaseConfigurationSection Configuration { get; }

        /// <summary>
        /// Initializes an instance of <see cref="Connection{T}" /> using the given parameters.
        /// </summary>
        /// <param name="writer">The message writer to the actual busmedium</param>
        /// <param name="receiver">The message receiver from the actual busmedium</param>
        /// <param name="converter">The converter of the underlying messages</param>
        /// <param name="configurationCollection">The configuration</param>
        /// <param name="expectedMessages">The collection of expected messages</param>
        /// <param name="router">The router for incoming messages</param>
        /// <param name="logger">The logger factory</param>
        public Connection(IWriter<T> writer, IReceiver<MessageEventArgs<T>> receiver, IMessageConverter<T> converter, IConfigurationCollection configurationCollection, IExpectedMessageCollection<T> expectedMessages, IMessageRouter router, ILoggerFactory logger)
        {
            this.writer = writer;
            this.receiver = receiver;
            this.router = router;

            // The category is fixed, so every connection type logs under the same name whatever T
            // is.
            this.logger = logger.CreateLogger("ProductDatabase");

            this.Configuration = configurationCollection.GetSection<IProductDatabaseConfigurationSection>();

            // The controller receives this instance as its dispatcher, so its sends end up in the
            // explicit Send below; Configuration must already be assigned because its Timeout is
            // read here.
            var responseCollection = new RequestResponsePairController<T, MultiplexedResponse<T>>(this, this.Configuration.Timeout);
            this.context = new MessageContext<T>(this, converter, expectedMessages, responseCollection);

            // Subscribing only after the context exists means OnMessageReceived never sees an
            // unset context; Dispose removes this handler again.
            this.receiver.Received += OnMessageReceived;
        }

        public async Task<TResponse> Request<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken = default)
            where TRequest : struct, IProtocolMessage
            where TResponse : struct, IProtocolMessage
        {
            this.EnsureUndisposed();

            // Timeout, cancellation, reject and communication exceptions are logged and rethrown
            // unchanged, so callers can tell them apart; only other exceptions are wrapped.
            try
            {
                return await this.RequestForResponse<TRequest, TResponse>(request, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                this.logger.LogTrace("Request {request} for {response} has timed out", request, typeof(TResponse).Name);
                throw;
            }
            catch (OperationCanceledException)
            {
                this.logger.LogTrace("Request {request} for {response} has been cancelled", request, typeof(TResponse).Name);
                throw;
            }
            catch (RejectException rejectException)
            {
                this.logger.LogTrace("Request {request} for {response} was rejected by the remote: {message}", request, typeof(TResponse).Name, rejectException.Message);
                throw;
            }
            catch (CommunicationException communicationException)
            {
                this.logger.LogTrace("Request {request} for {response} had a communication error: {message}", request, typeof(TResponse).Name, communicationException.Message);
                throw;
            }
            catch (Exception exception)
            {
                this.logger.LogTrace("Request {request} for {response} had an error: {message}", request, typeof(TResponse).Name, exception.Message);
                // For example, an InvalidOperationException from the converter reaches the caller
                // as a CommunicationException with the original as inner exception.
                throw new CommunicationException($"Failed to send the request {typeof(TRequest).Name} {request}", exception);
            }
        }

        public async Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default)
            where TRequest : struct, IProtocolMessage
        {
            this.EnsureUndisposed();

            // Conversion runs outside the try, so converter exceptions reach the caller unwrapped,
            // unlike in Request where the conversion inside RequestForResponse is covered.
            var genericRequest = this.context.Converter.ForProtocolMessage(request);

            try
            {
                var written = await this.writer.Write(genericRequest, cancellationToken)
                    .ConfigureAwait(false);
                // A false result means the writer did not confirm the write; the resulting
                // CommunicationException is caught by the clause below, logged and rethrown as is.
                if (!written)
                {
                    throw new CommunicationException($"Failed to send the request {request.GetType().Name} {request}: The underlying can client didn't acknowledge the successful writing");
                }
            }
            catch (OperationCanceledException)
            {
                // Only the type name is logged here, while Request also logs the request value.
                this.logger.LogTrace("Request {request} has been cancelled", typeof(TRequest).Name);
                throw;
            }
            catch (CommunicationException communicationException)
            {
                this.logger.LogTrace("Request {request} had a communication error: {message}", typeof(TRequest).Name, communicationException.Message);
                throw;
            }
            catch (Exception exception)
            {
                this.logger.LogTrace("Request {request} had an error: {message}", typeof(TRequest).Name, exception.Message);
                throw new CommunicationException($"Failed to send the request {typeof(TRequest).Name} {request}", exception);
            }
        }

        /// <summary>
        /// Explicit implementation, reached only through the IRequestDispatcher interface, which
        /// the response controller uses; a failed write is not wrapped or logged here and surfaces
        /// to whoever awaited the controller.
        /// </summary>
        async Task IRequestDispatcher<T, MultiplexedResponse<T>>.Send(T request, FutureResponse<MultiplexedResponse<T>> futureResponse, CancellationToken cancellationToken)
        {
            this.EnsureUndisposed();

            var written = await this.writer.Write(request, cancellationToken)
                .ConfigureAwait(false);

            if (!written)
            {
                throw new CommunicationException($"Failed to send the request {request.GetType().Name} {request}: The underlying can client didn't acknowledge the successful writing");
            }
        }

        private async Task<TResponse> RequestForResponse<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken)
            where TRequest : struct, IProtocolMessage
            where TResponse : struct, IProtocolMessage
        {
            this.logger.LogTrace("Sending request {request} and awaiting {response}", request, typeof(TResponse).Name);

            var genericRequest = this.context.Converter.ForProtocolMessage(request);

            // The controller resolves with the multiplexer and payload of the reply it paired with
            // this request.
            var (multiplexer, payload) = await this.context.Responses.Send(genericRequest, cancellationToken)
                .ConfigureAwait(false);

            // Guards against a reply of another kind, e.g. awaiting MessageProductValue but
            // getting ACKNOWLEDGEMENT throws CommunicationException; For also throws one for a
            // type missing from its map.
            var expectedMultiplexer = Multiplexers.For<TResponse>();
            if (expectedMultiplexer != multiplexer)
            {
                throw new CommunicationException($"Unable to read response {typeof(TResponse).Name} from message: Expected multiplexer {expectedMultiplexer} but was {multiplexer}");
            }

            // Only reached when the multiplexers match, so the payload is read as TResponse.
            var response = this.context.Converter.ProtocolMessageFrom<TResponse>(payload);

            return response;
        }

        /// <summary>
        /// Prepares a requesting using the given message structure
        /// </summary>
        /// <typeparam name="TResponse">The type of the message expected to be received</typeparam>
        /// <returns>The builder to prepare the request with</returns>
        public RequestBuilder<TResponse> For<TResponse>()
            where TResponse : struct, IProtocolMessage
        {
            this.EnsureUndisposed();

            // The builder keeps a reference to this connection to issue the request later.
            return new(this);
        }

        /// <summary>
        /// Waits until the given message has been received
        /// </summary>
        /// <typeparam name="TProtocolMessage">The type of message to wait for</typeparam>
        /// <param name="cancellationToken">The optional custom cancellation token</param>
        /// <returns>Task indicating the wait is done</returns>
        /// <exception cref="TimeoutException">If the timeout has been triggered</exception>
        /// <exception cref="OperationCanceledException">If the cancellation token has been triggered</exception>
        public async Task<TProtocolMessage> ExpectMessage<TProtocolMessage>(CancellationToken cancellationToken = default)
            where TProtocolMessage : struct, IProtocolMessage
        {
            this.EnsureUndisposed();

            // The configured timeout gets its own source so that a timeout can later be told apart
            // from the caller's cancellation.
            using var cancellationSource = new CancellationTokenSource(this.Configuration.Timeout);
            // Whichever of the caller's token and the timeout fires first cancels the wait.
            using var stacked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancellationSource.Token);

            // The future is tied to the linked source, so either cancellation ends the await below
            // with OperationCanceledException.
            using var response = new FutureResponse<TProtocolMessage>(stacked);

            var multiplexer = Multiplexers.For<TProtocolMessage>();
            // The callback converts a matching raw message into TProtocolMessage and completes the
            // future through Complete.
            var expectedMessage = new ExpectedMessage<T>(multiplexer, message => this.Complete(message, response));

            // Registration happens after the future exists so the callback always has a target.
            this.context.ExpectedMessages.Add(expectedMessage);

            try
            {
                var result = await response.Completion.ConfigureAwait(false);

                return result;
            }
            catch (OperationCanceledException rootException)
            {
                // The timeout source decides the exception: if it fired, even together with the
                // caller's token, a TimeoutException is thrown; otherwise the caller's
                // cancellation is rethrown unchanged.
                if (cancellationSource is not null && cancellationSource.IsCancellationRequested)
                {
                    throw new TimeoutException($"Expecting message {typeof(TProtocolMessage).Name} timed out", rootException);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs on success, timeout and cancellation alike, so no expectation outlives this
                // call.
                this.context.ExpectedMessages.Remove(expectedMessage);
            }
        }

        [ExcludeFromCodeCoverage]
        private void OnMessageReceived(object? sender, MessageEventArgs<T> e)
        {
            // A false result means the router did not handle the message, so a warning names its
            // multiplexer.
            if (!this.HandleIncoming(e.Message, out var multiplexer))
            {
                this.logger.LogWarning("Received product database message with multiplexer {multiplexer} was left unhandled", multiplexer);
            }
        }

        private bool HandleIncoming(T message, [MaybeNullWhen(returnValue: false)] out Multiplexer? retval)
        {
            // Messages the subclass filters out count as handled, so OnMessageReceived logs no
            // warning for them.
            if (!this.ShouldHandleIncoming(message))
            {
                retval = default;
                return true;
            }
            // Unknown multiplexers log their own warning and also return true, so
            // OnMessageReceived does not add a second one.
            if (!this.context.Converter.TryParseMultiplexerFor(message, out var multiplexer))
            {
                this.logger.LogWarning("Received product database message with unknown multiplexer {multiplexer}", multiplexer);
                retval = default;
                return true;
            }

            retval = multiplexer;

            // The router's result becomes the handled flag that OnMessageReceived checks.
            return this.router.Handle(this.context, multiplexer, message);
        }

        private void Complete<TResponse>(T message, FutureResponse<TResponse> completer)
            where TResponse : struct, IProtocolMessage
        {
            // A conversion failure throws before the future is completed.
            var response = this.context.Converter.ProtocolMessageFrom<TResponse>(message);
            completer.Complete(response);
            // Completion precedes disposal so the awaiting ExpectMessage receives the value.
            completer.Dispose();
        }

        /// <summary>
        /// Subclasses decide per message whether it belongs to this connection; returning false
        /// drops it silently.
        /// </summary>
        protected abstract bool ShouldHandleIncoming(T message);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing before disposing the context keeps incoming messages from reaching
                // a disposed context.
                this.receiver.Received -= this.OnMessageReceived;
                this.context.Dispose();
            }
        }
    }
}
