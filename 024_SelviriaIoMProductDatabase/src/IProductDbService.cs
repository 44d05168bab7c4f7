/*
 * Declares the asynchronous product database operations: reading database info, all values or one
 * value of a product, writing a value, deleting a product and selecting the active product.
 */
using System.Threading.Tasks;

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
}
