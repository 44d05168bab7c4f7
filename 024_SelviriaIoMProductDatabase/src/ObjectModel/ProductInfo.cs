/*
 * Immutable record holding a product's byte identifier, property count and active flag.
 */
namespace Selviria.IoM.ProductDatabase.ObjectModel;


internal sealed record ProductInfo(byte Id, int PropertyCount, bool IsActive) : IProductInfo;
