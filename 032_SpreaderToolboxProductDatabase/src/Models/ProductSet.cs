/*
 * Holds a primary product and any additional products built together with it. It looks up a
 * property by key across them, searching the primary first and then the additional products in
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Models
{
    internal sealed class ProductSet : IProductSet
    {
        public IProduct Primary { get; }

        public IReadOnlyCollection<IProduct> Additional { get; }

        public ProductSet(IProduct primary, IReadOnlyCollection<IProduct> additional)
        {
            Primary = primary;
            Additional = additional;
        }

        /// <summary>
        /// Returns the first match, so a key present in both the primary and an additional product
        /// resolves to the primary's property.
        /// </summary>
        public bool TryGetProperty(ushort key, [MaybeNullWhen(false)] out IProductProperty result)
        {
            if (TryGetProperty(Primary, key, out result))
            {
                return true;
            }

            foreach (IProduct product in Additional)
            {
                if (TryGetProperty(product, key, out result))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool TryGetProperty(IProduct product, ushort key, [MaybeNullWhen(false)] out IProductProperty property)
        {
            property = product.Properties.FirstOrDefault(prop => prop.Key == key);

            // True only when FirstOrDefault found a non-null property.
            return property is object;
        }
    }
}
