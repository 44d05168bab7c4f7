/*
 * Adds a typed lookup to the product database service. It fetches the raw bytes stored under the
 * decoder's key for one product and returns them through that decoder's Decode.
 */
using System.Threading;
using System.Threading.Tasks;



using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

public static class ProductDatabaseServiceExtensions
{
    public static async Task<T> GetProductProperty<T>(
        this IProductDatabaseService productDatabaseService,
        byte productId,
        IPropertyDecoder<T> property,
        CancellationToken cancellationToken = default)
    {
        // ConfigureAwait(false) lets the decoding continue without the caller's synchronization
        // context.
        var value = await productDatabaseService.GetProductProperty(productId, property.ProductPropertyKey.Key, cancellationToken).ConfigureAwait(false);
        return property.Decode(value);
    }
}
