/*
 * Collects encoded property values for one or more products and turns them into an IProductSet.
 * The root instance owns the list of product builders, and the first entry is the primary product.
 * ForProduct hands out sub-builders that write into another product's ProductBuilder but keep no
 * list of their own, so Build must be called on the root. The typed Add overloads can check a
 * value against a Range, throwing InvalidPropertyException on failure, and then encode it with
 * BitConvert.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.ProductDatabase.Validation;
using Range = SpreaderToolbox.ProductDatabase.Validation.Range;

#nullable enable

namespace SpreaderToolbox.ProductDatabase
{
    internal sealed class PropertiesBuilder
    {
        /// <summary>
        /// Entries are kept in creation order, and index 0 is the primary product. The list is
        /// empty on sub-builders.
        /// </summary>
        private readonly List<ProductBuilderEntry> knownBuilders = new List<ProductBuilderEntry>();

        private readonly IProductDatabaseService productDatabaseService;
        private readonly ProductBuilder builder;

        /// <summary>
        /// Creates an ACTIVE product builder for productId and records it as the primary entry.
        /// </summary>
        public PropertiesBuilder(IProductDatabaseService productDatabaseService, byte productId)
            : this(productDatabaseService, productDatabaseService.CreateProductBuilder(productId, ProductStatus.ACTIVE)) =>
            knownBuilders.Add(new ProductBuilderEntry(productId, builder));

        private PropertiesBuilder(IProductDatabaseService productDatabaseService, ProductBuilder builder)
        {
            this.productDatabaseService = productDatabaseService;
            this.builder = builder;
        }

        public IProductSet Build()
        {
            // Only sub-builders made by ForProduct have no entries.
            if (knownBuilders.Count <= 0)
            {
                throw new InvalidOperationException($"Can't build a product set for a sub property builder");
            }

            IProduct primary = knownBuilders[0].Builder.Build();

            ImmutableList<IProduct> additional = knownBuilders.Skip(1)
                .Select(entry => entry.Builder.Build())
                .ToImmutableList();

            return new ProductSet(primary, additional);
        }

        public PropertiesBuilder Add(ProductPropertyKey key, ReadOnlyMemory<byte> value)
        {
            builder.AddProperty(key.Key, value);

            return this;
        }

        /// <summary>
        /// Validates the raw Value but writes Resolve(). When Value is null, range validation is
        /// skipped and the resolved value is written unchecked.
        /// </summary>
        public PropertiesBuilder Add<T>(ProductPropertyKey key, ValueOrFallback<T> value, Range? valueRange = null)
            where T : struct, IConvertible
            => Add(key, value.Value, value.Resolve(), valueRange);

        public PropertiesBuilder Add<T>(ProductPropertyKey key, T value, Range? valueRange = null)
            where T : struct, IConvertible
            => Add(key, value, value, valueRange);

        private PropertiesBuilder Add<T>(ProductPropertyKey key, T? validationValue, T value, Range? valueRange = null)
            where T : struct, IConvertible
        {
            // For example, with Ranges.WorkingWidth (2 to 60), a value of 70 falls outside the
            // range and the key's name goes into the exception. When no range is given, any value
            // is written.
            if (valueRange.HasValue
                && validationValue.HasValue
                && valueRange.Value.IsValid(Convert.ToDecimal(validationValue, CultureInfo.InvariantCulture)) == false)
            {
                throw InvalidPropertyException.Create(key.Name);
            }

            return Add(key, BitConvert.GetBytes(value));
        }

        /// <summary>
        /// Reuses the entry for an id already seen, including the primary's id, so repeated calls
        /// add to the same product. A new id becomes the next additional product in Build's output.
        /// </summary>
        public PropertiesBuilder ForProduct(byte differingProductId)
        {
            ProductBuilderEntry? found = knownBuilders.Find(entry => entry.ProductId == differingProductId);
            if (found is null)
            {
                found = new ProductBuilderEntry(differingProductId,
                    productDatabaseService.CreateProductBuilder(differingProductId, ProductStatus.ACTIVE));

                knownBuilders.Add(found);
            }

            // The returned builder shares the ProductBuilder but has an empty entry list, so
            // calling Build on it throws.
            return new PropertiesBuilder(productDatabaseService, found.Builder);
        }

        private sealed record ProductBuilderEntry(byte ProductId, ProductBuilder Builder);
    }
}
