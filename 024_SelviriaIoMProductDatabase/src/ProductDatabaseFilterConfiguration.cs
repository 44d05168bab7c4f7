/*
 * Configures the extended CAN filter with a fixed value and mask, which are handed unchanged to
 * ExtendedFilterConfiguration's constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Zenvabex.Can.Filters;

namespace Selviria.IoM.ProductDatabase
{
    [ExcludeFromCodeCoverage]
    public sealed class ProductDatabaseFilterConfiguration : ExtendedFilterConfiguration
    {
        public ProductDatabaseFilterConfiguration()
            : base(
                  value: 0x004B0000u,
                  mask: 0x00FF0000u)
        {
        }
    }
}
