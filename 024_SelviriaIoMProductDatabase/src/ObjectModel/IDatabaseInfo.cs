/*
 * One database: its id and summaries of its products.
 */
using System.Collections.Generic;

namespace Selviria.IoM.ProductDatabase.ObjectModel {
	public interface IDatabaseInfo {
		byte Id { get; }
		IReadOnlyCollection<IProductInfo> Products { get; }
	}
}
