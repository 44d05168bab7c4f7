/*
 * Implements the product database operations on ProductDatabaseProtocol, which is built from the
 * injected connection and a logger named "ProductDatabase". ReadIndex asks for the database count,
 * then asks each database for its info and requests every possible product slot. An UNSPECIFIED
 * rejection marks a database or slot as empty, and any other rejection is rethrown. GetProduct
 * reads the product information and then streams all property values into a ProductBuilder, which
 * CreateProductBuilder sets up with the configured implementation type, if any. Write, activate
 * and delete calls pass each acknowledgement's response to RejectException.ThrowIfNotOk.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Protocol.Messages;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.ProductDatabase
{
    internal sealed class ProductDatabaseService : IProductDatabaseService
    {
        private readonly ProductDatabaseProtocol protocol;
        private readonly IProductDatabaseConfigurationSection configuration;
        private readonly ILogger logger;

        /// <summary>
        /// The configuration section and logger are resolved once here, and the protocol shares the
        /// same logger.
        /// </summary>
        public ProductDatabaseService(IConnection connection, IConfigurationCollection configuration, ILoggerFactory logger)
        {
            this.configuration = configuration.GetSection<IProductDatabaseConfigurationSection>();
            this.logger = logger.CreateLogger("ProductDatabase");
            protocol = new ProductDatabaseProtocol(connection, this.logger);
        }

        public async Task<IDatabaseIndex> ReadIndex(CancellationToken cancellationToken = default)
        {
            // 1 - check how many databases are available
            byte count = await protocol.GetNumberOfDatabases(cancellationToken).ConfigureAwait(false);

            var databases = new List<IDatabaseInfo>();

            // Databases are probed as ids 0 to count-1 with product id 0. For example, a count of
            // 3 queries 0, 1 and 2, while a count of 0 yields an empty index.
            for (byte i = 0; i < count; ++i)
            {
                var id = new QualifiedProductId(databaseId: i, productId: 0);
                IDatabaseInfo? db = await ReadIndexForId(id, cancellationToken).ConfigureAwait(false);
                // Databases skipped after an UNSPECIFIED rejection are left out, so the index can
                // hold fewer entries than count.
                if (db != null)
                {
                    databases.Add(db);
                }
            }

            return new DatabaseIndex(databases);
        }

        public async Task<IDatabaseIndex> ReadIndex(byte id, CancellationToken cancellationToken = default)
        {
            var qualifiedId = new QualifiedProductId(id);

            IDatabaseInfo? db = await ReadIndexForId(qualifiedId, cancellationToken).ConfigureAwait(false);
            // A database that is not present yields an empty index rather than null or an
            // exception.
            if (db == null)
            {
                return new DatabaseIndex(System.Array.Empty<IDatabaseInfo>());
            }

            return new DatabaseIndex(new[] { db });
        }

        private async Task<IDatabaseInfo?> ReadIndexForId(QualifiedProductId databaseId, CancellationToken cancellationToken)
        {
            MessageDatabaseInformation databaseInfo;
            try
            {
                // 2 - for each database, check contained products
                databaseInfo = await protocol.GetDatabaseInfo(databaseId, cancellationToken).ConfigureAwait(false);
            }
            catch (RejectException rejectException)
            {
                // UNSPECIFIED is read as "no such database". Every other code propagates to the
                // caller.
                if (rejectException.Code == AcknowledgementCode.UNSPECIFIED)
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }

            var products = new List<IProductInfo>();

            // Every slot below PossibleProductCount is requested individually, so a count of 4
            // sends 4 requests whether or not the slots are filled.
            for (byte index = 0; index < databaseInfo.PossibleProductCount; ++index)
            {
                // Keeps the database part of the id and replaces only the product index.
                var qualifiedId = databaseId.With(productId: index);
                try
                {
                    IProductInfo info = await protocol.GetProductInfo(qualifiedId, cancellationToken).ConfigureAwait(false);
                    products.Add(info);
                }
                catch (RejectException rejectException)
                {
                    // Skips an empty slot. Any other rejection aborts the whole index read.
                    if (rejectException.Code != AcknowledgementCode.UNSPECIFIED)
                    {
                        throw;
                    }
                }
            }

            // The database id is taken from the response, not from the request.
            return new DatabaseInfo((byte)databaseInfo.DatabaseId, products);
        }

        public async Task<IProduct> GetProduct(byte productId, CancellationToken cancellationToken = default)
        {
            var qualifiedId = new QualifiedProductId(productId);

            logger.LogTrace("Requesting product information for {id}", qualifiedId);
            MessageProductInformation info = await protocol.GetProductInformation(qualifiedId, cancellationToken).ConfigureAwait(false);
            // PropertyCount from this reply tells the next call how many values to fetch.
            logger.LogTrace("Requesting {count} properties for {id}", info.PropertyCount, qualifiedId);

            var builder = CreateProductBuilder(productId, info.Status);

            // The values are fed into the builder, and Build is called only after all of them have
            // arrived.
            await protocol.GetAllProductValues(qualifiedId, info.PropertyCount, builder, cancellationToken).ConfigureAwait(false);

            logger.LogTrace("Completely received {id}", qualifiedId);

            return builder.Build();
        }

        public async Task SetProduct(IProduct product, CancellationToken cancellationToken = default)
        {

            byte productId = product.Id;

            // Properties are written one at a time in enumeration order. The first rejected
            // property stops the loop, and the ones before it stay written.
            foreach (IProductProperty p in product.Properties)
            {
                MessageAcknowledgement ack = await protocol.SetProductValue((QualifiedProductId)productId, p.Key, p.Value, cancellationToken).ConfigureAwait(false);
                RejectException.ThrowIfNotOk(ack.Response);

            }
        }

        public async Task ActivateProduct(byte productId, CancellationToken cancellationToken = default)
        {
            MessageAcknowledgement ack = await protocol.SetActiveProductNumber(productId, cancellationToken).ConfigureAwait(false);
            RejectException.ThrowIfNotOk(ack.Response);
        }

        public async Task DeleteProduct(byte productId, CancellationToken cancellationToken = default)
        {
            MessageAcknowledgement ack = await protocol.DeleteProduct((QualifiedProductId)productId, cancellationToken).ConfigureAwait(false);
            RejectException.ThrowIfNotOk(ack.Response);
        }
        public async Task<System.ReadOnlyMemory<byte>> GetProductProperty(byte productId, ushort keyId, CancellationToken cancellationToken = default)
        {
            MessageProductValue response = await protocol.GetProductValue((QualifiedProductId)productId, keyId, cancellationToken).ConfigureAwait(false);
            // The raw payload bytes are returned without interpretation.
            return response.Payload;
        }

        public ProductBuilder CreateProductBuilder(byte productId, ProductStatus status)
        {
            var builder = new ProductBuilder(productId, status);

            // Without a configured type, the builder keeps its own default implementation.
            if (configuration.ProductImplementationType is var type && type != null)
            {
                _ = builder.UseProductImplementation(type);
            }

            return builder;
        }

        /// <summary>
        /// Hands a protocol message straight to the connection the protocol uses.
        /// </summary>
        internal Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default)
            where TRequest : struct, IProtocolMessage
            => protocol.Connection.Send(request, cancellationToken);
    }
}
