/*
 * Default product implementation that stores the id, status and property list passed to its
 * constructor.
 */
using System.Collections.Generic;
using Selviria.IoM.ProductDatabase.Protocol;

namespace Selviria.IoM.ProductDatabase.ObjectModel {
	internal sealed class SimpleProduct : IProduct {
		private readonly ProductStatus status;

		public byte Id { get; }
		/// <summary>
		/// Only ACTIVE counts as active, so SynchronizationAvailable reads as inactive.
		/// </summary>
		public bool IsActive => status == ProductStatus.ACTIVE;
		public int PropertyCount => Properties.Count;

		public IReadOnlyList<IProductProperty> Properties { get; }

		public SimpleProduct(byte id, ProductStatus status, IReadOnlyList<IProductProperty> properties) {
			Id = id;
			this.status = status;
			Properties = properties;
		}

		public override string ToString() {
			// For id 10, ACTIVE and three properties this gives "Product 0a (ACTIVE) with 3
			// properties".
			return $"Product {Id:x2} ({status}) with {PropertyCount} properties";
		}
	}
}
