using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase
{
    /// <summary>
    /// The requests of the product database protocol, each awaiting the answer the protocol defines
    /// for it.
    /// </summary>
    internal sealed class ProductDatabaseProtocol
    {
        private readonly ILogger logger;

        public ProductDatabaseProtocol(IConnection connection, ILogger logger)
        {
            Connection = connection;
            this.logger = logger;
        }

        public IConnection Connection { get; }

        /// <summary>
        /// The count travels as one byte, so at most 255 databases can be reported.
        /// </summary>
        public async Task<byte> GetNumberOfDatabases(CancellationToken cancellationToken)
        {
            var response = await Connection.For<MessageNumberOfDatabases>().Send(new MessageGetNumberOfDatabases(), cancellationToken).ConfigureAwait(false);
            return response.Count;
        }

        public Task<MessageDatabaseInformation> GetDatabaseInfo(QualifiedProductId databaseId, CancellationToken cancellationToken)
            => Connection.For<MessageDatabaseInformation>().Send(new MessageGetDatabaseInformation(databaseId), cancellationToken);

        public Task<MessageProductInformation> GetProductInformation(QualifiedProductId productId, CancellationToken cancellationToken)
            => Connection.For<MessageProductInformation>().Send(new MessageGetProductInformation(productId), cancellationToken);

        /// <summary>
        /// The id comes from the reply, like the database id of <see cref="GetDatabaseInfo"/>.
        /// </summary>
        public async Task<IProductInfo> GetProductInfo(QualifiedProductId productId, CancellationToken cancellationToken)
        {
            var info = await GetProductInformation(productId, cancellationToken).ConfigureAwait(false);
            // The id is taken from the reply, not from the argument, and narrowed to one byte.
            // Only ProductStatus.ACTIVE counts as active; every other status value gives false.
            return new ObjectModel.ProductInfo((byte)info.ProductId, info.PropertyCount, info.Status == ProductStatus.ACTIVE);
        }

        /// <summary>
        /// The remote answers with one value message per property; a wait for each is registered
        /// before the request goes out, so none arrives unawaited.
        /// </summary>
        public async Task GetAllProductValues(QualifiedProductId productId, int count, ProductBuilder builder, CancellationToken cancellationToken)
        {
            // ToArray registers all count waits now, before the request is sent. With count 0,
            // WhenAll completes at once and no value is read.
            var values = Task.WhenAll(Enumerable.Range(0, count).Select(_ => Connection.ExpectMessage<MessageProductValue>(cancellationToken)).ToArray());

            // This is sent only after the waits exist. Otherwise an early value could reach
            // another handler and leave a wait pending.
            await Connection.Send(new MessageGetAllProductValues(productId), cancellationToken).ConfigureAwait(false);

            foreach (var value in await values.ConfigureAwait(false))
            {
                // One value of another product fails the whole read. Properties added before it
                // stay in the builder.
                if (value.ProductId != productId)
                {
                    throw new CommunicationException($"Received a value of product {value.ProductId} while reading product {productId}");
                }

                // The key is logged as four hex digits, for example 0x001A as "001a".
                logger.LogTrace("Received property {key:x4} of {id}", value.Key, productId);
                builder.AddProperty(value.Key, value.Payload);
            }
        }

        /// <summary>
        /// A write reuses the value message that reads return. The remote answers it with an
        /// acknowledgement.
        /// </summary>
        public Task<MessageAcknowledgement> SetProductValue(QualifiedProductId productId, ushort key, ReadOnlyMemory<byte> value, CancellationToken cancellationToken)
            => Connection.For<MessageAcknowledgement>().Send(new MessageProductValue(productId, key, value), cancellationToken);

        /// <summary>
        /// The plain byte is widened to a QualifiedProductId for the request.
        /// </summary>
        public Task<MessageAcknowledgement> SetActiveProductNumber(byte productId, CancellationToken cancellationToken)
            => Connection.For<MessageAcknowledgement>().Send(new MessageSetActiveProductNumber((QualifiedProductId)productId), cancellationToken);

        public Task<MessageAcknowledgement> DeleteProduct(QualifiedProductId productId, CancellationToken cancellationToken)
            => Connection.For<MessageAcknowledgement>().Send(new MessageDeleteProduct(productId), cancellationToken);

        public Task<MessageProductValue> GetProductValue(QualifiedProductId productId, ushort key, CancellationToken cancellationToken)
            => Connection.For<MessageProductValue>().Send(new MessageGetProductValue(productId, key), cancellationToken);
    }
}
