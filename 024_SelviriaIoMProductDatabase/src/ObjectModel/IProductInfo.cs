/*
 * Summary of a product: id, property count, active flag.
 */
namespace Selviria.IoM.ProductDatabase.ObjectModel {
	public interface IProductInfo {
		byte Id { get; }
		int PropertyCount { get; }
		bool IsActive { get; }
	}
}
