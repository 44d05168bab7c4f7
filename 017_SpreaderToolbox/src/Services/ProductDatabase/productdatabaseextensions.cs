using System;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox.Services.ProductDatabase;

public static class ProductDatabaseExtensions
{
    /// <summary>
    /// Clears the Product Database Sync Token to "make" the diary "Out of sync"..
    /// </summary>
    /// <param name="diary"></param>
    public static void ClearProductDatabaseSyncToken( this Diary diary )
    {
        // The maximum value serves as the out-of-sync marker.
        diary.bleSyncToken = UInt32.MaxValue;
    }

    /// <summary>
    /// Updates the Product Database Sync Token with the version of the given product set.
    /// </summary>
    /// <param name="diary"></param>
    public static void UpdateProductDatabaseSyncToken( this Diary diary, IProductSet products )
    {
        // A product set without a version property leaves the token as it was.
        if(!products.TryGetProperty(ProductPropertyKeys.VERSION.Key, out var db_version))
            return;

        var db_version_value = db_version.Value;
        // BitConverter reads in machine byte order and throws when the version has fewer than 4
        // bytes; any bytes after the first 4 are ignored.
        var db_version_int = BitConverter.ToUInt32(db_version_value.ToArray());
        diary.bleSyncToken = db_version_int; 
    }
}
