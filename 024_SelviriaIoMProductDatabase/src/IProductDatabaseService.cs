/*
 * Defines the asynchronous operations a client uses against the product database. They read the
 * database index, get, write, activate and delete products, and read single product properties.
 * Each operation takes an optional cancellation token. CreateProductBuilder is synchronous and
 * only prepares an in-memory product.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.CAN;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;

namespace Selviria.IoM.ProductDatabase {
	public interface IProductDatabaseService {
		Task<IDatabaseIndex> ReadIndex(CancellationToken cancellationToken = default);
		Task<IDatabaseIndex> ReadIndex(byte id, CancellationToken cancellationToken = default);
		Task<IProduct> GetProduct(byte productId, CancellationToken cancellationToken = default);
		Task SetProduct(IProduct product, CancellationToken cancellationToken = default);
		Task ActivateProduct(byte productId, CancellationToken cancellationToken = default);
		Task DeleteProduct(byte productId, CancellationToken cancellationToken = default);
		Task<ReadOnlyMemory<byte>> GetProductProperty(byte productId, ushort keyId, CancellationToken cancellationToken = default);

		/// <summary>
		/// Returns a builder for a product with this id and status; nothing is sent until the built
		/// product is passed to SetProduct.
		/// </summary>
		ProductBuilder CreateProductBuilder(byte productId, ProductStatus status);
	}
}
