/*
 * Exposes the product database operations as awaitable calls. The service holds one message sender
 * and one receiver for its whole lifetime. Each call builds a fresh sequence object around them
 * and awaits its Run, and that sequence drives a request/response exchange on its own worker
 * thread. Every sequence still running queues every message the shared receiver forwards.
 */
using Selviria.IoM.AppFramework.BLE.CAN;
using Selviria.IoM.ProductDatabase.Sequences;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public interface IProductDbService
    {
        Task<ProductDataBaseInfo> GetProductDataBaseInfoAsync();
        Task<Product> GetAllProductValuesAsync(byte internalProductId);
        Task<ProductProperty> GetProductValueAsync(byte internalProductId, ushort key);
        Task<byte> SetProductValueAsync(byte internalProductId, ProductProperty productProperty);
        Task<byte> DeleteProductAsync(byte internalProductId);
        Task<byte> SetActiveProductAsync(byte internalProductId);
    }

    public class ProductDbService : IProductDbService
    {
        /// <summary>
        /// The PGN that the sender writes on and the only one the receiver forwards.
        /// </summary>
        public const ushort MESSAGE_PGN = 19200;
        private readonly ProductDbMessageReceiver messageReceiver;
        private readonly ProductDbMessageSender messageSender;
        private readonly ILoggerFactory loggerFactory;

        /// <summary>
        /// The receiver subscribes to the bus here, so frames are filtered from the moment the
        /// service exists, before any sequence runs.
        /// </summary>
        public ProductDbService(IJ1939 j1939, ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            this.messageSender = new ProductDbMessageSender(j1939);
            this.messageReceiver = new ProductDbMessageReceiver(j1939);
        }

        public async Task<ProductDataBaseInfo> GetProductDataBaseInfoAsync()
        {
            ProductDataBaseInfo result;

            // The sequence's result is copied entry by entry into a new ProductDataBaseInfo,
            // keeping its order.
            var databaseList = await new ReadDatabaseStructure(this.messageReceiver, this.messageSender, this.loggerFactory).Run().ConfigureAwait(false);

            result = new ProductDataBaseInfo();

            foreach (ProductDataBase database in databaseList)
            {
                result.InsertProductDataBase(database);
            }

            return result;
        }

        /// <summary>
        /// The Product is returned whether the sequence finished normally or with an error or
        /// timeout. After a failure its properties may be missing or still carry KeySet false.
        /// </summary>
        public async Task<Product> GetAllProductValuesAsync(byte internalProductId)
        {
            return await new ReadAllProductValues(internalProductId, this.messageReceiver, this.messageSender, this.loggerFactory).Run().ConfigureAwait(false);
        }

        public async Task<ProductProperty> GetProductValueAsync(byte internalProductId, ushort key)
        {
            return await new ReadProductValue(internalProductId, key, this.messageReceiver, this.messageSender, this.loggerFactory).Run().ConfigureAwait(false);
        }

        public async Task<byte> SetProductValueAsync(byte internalProductId, ProductProperty productProperty)
        {
            return await new SetProductValue(internalProductId, productProperty, this.messageReceiver, this.messageSender, this.loggerFactory).Run().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the result byte taken from the device's acknowledgement. If the sequence fails
        /// or times out, 0 comes back because DeleteProduct's code was never set.
        /// </summary>
        public async Task<byte> DeleteProductAsync(byte internalProductId)
        {
            return await new DeleteProduct(internalProductId, this.messageReceiver, this.messageSender, this.loggerFactory).Run().ConfigureAwait(false);
        }

        public async Task<byte> SetActiveProductAsync(byte internalProductId)
        {
            return await new SetActiveProductNumber(internalProductId, this.messageReceiver, this.messageSender, this.loggerFactory).Run().ConfigureAwait(false);
        }
    }
}
