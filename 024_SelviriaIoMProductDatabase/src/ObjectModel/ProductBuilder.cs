/*
 * Collects a product's id, status and key/value properties, then creates the product through
 * reflection. The product is SimpleProduct unless another type is chosen. Any chosen type must
 * implement IProduct and have a constructor taking the id, status and property list.
 */
using System;
using System.Collections.Generic;
using Selviria.IoM.ProductDatabase.Protocol;

namespace Selviria.IoM.ProductDatabase.ObjectModel {
	public sealed class ProductBuilder {
		private readonly byte productId;
		private readonly ProductStatus status;
		private readonly List<IProductProperty> properties = new();
		/// <summary>
		/// Overridden by UseProductImplementation, for example with the configured implementation
		/// type.
		/// </summary>
		private Type productType = typeof(SimpleProduct);

		public ProductBuilder(byte productId, ProductStatus status) {
			this.productId = productId;
			this.status = status;
		}

		public ProductBuilder AddProperty(ushort key, ReadOnlyMemory<byte> value) {
			properties.Add(new ProductProperty(key, value));
			return this;
		}

		public ProductBuilder UseProductImplementation(Type type) {
			productType = type;
			return this;
		}

		public IProduct Build() {
			try {
				// Activator picks the constructor that matches the runtime argument types (byte,
				// ProductStatus, List<IProductProperty>).
				IProduct? product = Activator.CreateInstance(productType, productId, status, properties) as IProduct;

				if (product == null) {
					throw new InvalidOperationException("Can't build product of type " + productType.FullName + ". Does the type implement IProduct?");
				}

				return product;
			}
			catch (Exception e) when (e is not InvalidOperationException) {
				throw new InvalidOperationException("Can't build product of type " + productType.FullName + ": " + e.Message + ". Are you missing a constructor (byte, ProductStatus, IReadOnlyList<IProductProperty>)?");
			}
		}
	}
}
