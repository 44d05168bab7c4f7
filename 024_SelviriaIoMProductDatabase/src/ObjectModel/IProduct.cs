/*
 * A product summary together with its full list of properties.
 */
using System.Collections.Generic;

namespace Selviria.IoM.ProductDatabase.ObjectModel {
	public interface IProduct : IProductInfo {
		IReadOnlyList<IProductProperty> Properties { get; }
	}
}
