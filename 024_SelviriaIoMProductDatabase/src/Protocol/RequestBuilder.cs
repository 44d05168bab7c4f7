using System;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// Helper struct to build requests by storing and connection and providing a method
    /// that accepts a request type and returns a <see cref="Task"/> which will be completed
    /// when a response packet is received with a type of <typeparamref name="T"/>
    /// </summary>
    /// <typeparam name="T">The response type. Will be tied to the returned <see cref="Task"/> and allows auto-completions in your workspace</typeparam>
    internal readonly struct RequestBuilder<T> : IEquatable<RequestBuilder<T>> where T : struct, IProtocolMessage
    {
        private readonly IConnection connection;


        public RequestBuilder(IConnection connection)
        {
            this.connection = connection;
        }


        /// <summary>
        /// Sends the given request and returns a task that will complete when a response is received.
        /// </summary>
        public Task<T> Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : struct, IProtocolMessage
        {
            // A default RequestBuilder has no connection. The error is returned inside the task
            // instead of thrown, so callers see it where they await the response.
            if (connection is null)
            {
                return Task.FromException<T>(new InvalidOperationException("Can't use a request builder without associated IConnection"));
            }

            return connection.Request<TRequest, T>(request, cancellationToken);
        }


        /// <summary>
        /// Builders are equal when their connections are equal, and two builders without a
        /// connection are equal too.
        /// </summary>
        public bool Equals(RequestBuilder<T> other) => object.Equals(connection, other.connection);

        public override bool Equals(object obj) => obj is RequestBuilder<T> other && Equals(other);

        /// <summary>
        /// No connection hashes to 0, which keeps hashing consistent with Equals for builders
        /// without a connection.
        /// </summary>
        public override int GetHashCode() => connection?.GetHashCode() ?? 0;

        public static bool operator ==(RequestBuilder<T> left, RequestBuilder<T> right) => left.Equals(right);

        public static bool operator !=(RequestBuilder<T> left, RequestBuilder<T> right) => !(left == right);
    }
}
