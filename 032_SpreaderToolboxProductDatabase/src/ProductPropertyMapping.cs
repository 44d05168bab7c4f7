/*
 * Converts between a MappingInput and product-database products in both directions. Each call
 * builds a fresh PropertiesRegistry and lets every mapping whose CanMap accepts the input register
 * its property mappers, minus the excluded keys. The outgoing direction then reads the input into
 * a PropertiesBuilder to produce an IProductSet. The incoming direction writes a stored product's
 * properties back into the input. No registry or builder survives between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Participants;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.ProductDatabase.Models;

#nullable enable

namespace SpreaderToolbox.ProductDatabase
{
    public sealed class ProductPropertyMapping
    {
        /// <summary>
        /// Used as the fallback product id when no active ArgusXt product id is available.
        /// </summary>
        public const byte FERTILIZER_PRODUCTS_DATABASEID = 32;
        public const byte DEFAULT_FERTILIZER_PRODUCTID = 32;
        public const byte MACHINE_PRODUCTID = 0x60;
        public const byte MAX_DATABASE_PRODUCTS = 20;

        private readonly IProductDatabaseService productDatabase;
        private readonly IParticipantInfoService participants;

        public ProductPropertyMapping(IProductDatabaseService productDatabase, IParticipantInfoService participants)
        {
            this.productDatabase = productDatabase;
            this.participants = participants;
        }

        /// <summary>
        /// Picks the product id from the machine profile and the client info, then delegates to the
        /// overload below.
        /// </summary>
        public IProductSet Map(MappingInput input, IReadOnlyList<ProductPropertyKey>? dontInclude = null)
        {
            byte productId = ResolveProductId(input);

            return Map(input, productId, dontInclude);
        }

        public IProductSet Map(MappingInput input, byte productId, IReadOnlyList<ProductPropertyKey>? dontInclude = null)
        {
            PropertiesBuilder builder = new PropertiesBuilder(productDatabase, productId);
            PropertiesRegistry registry = new PropertiesRegistry();

            // Select is lazy, so each mapping's Remove runs while Register enumerates it, just
            // before that mapping's own CanMap and Register.
            IEnumerable<Mapping> mappings = RemoveProperties(CreateMappings(registry), dontInclude ?? Array.Empty<ProductPropertyKey>());
            Register(mappings, input);

            registry.MapOutgoing(input, builder);

            return builder.Build();
        }

        /// <summary>
        /// Incoming direction: properties of the product whose keys have a registered mapper are
        /// written into the input, and all other keys are ignored.
        /// </summary>
        public static void Map(MappingInput input, IProduct product, IReadOnlyList<ProductPropertyKey>? dontInclude = null)
        {
            PropertiesRegistry registry = new PropertiesRegistry();

            IEnumerable<Mapping> mappings = RemoveProperties(CreateMappings(registry), dontInclude ?? Array.Empty<ProductPropertyKey>());
            Register(mappings, input);

            registry.MapIncoming(product, input);
        }

        private static IEnumerable<Mapping> RemoveProperties(IEnumerable<Mapping> mappings, IReadOnlyList<ProductPropertyKey> keysToRemove) =>
            keysToRemove.Count == 0 ? mappings : mappings.Select(mapping => mapping.Remove(keysToRemove));

        /// <summary>
        /// ArgusXt spreaders use the active product id the client reports for database 0. If
        /// ArgusXt is off, the client info is null, or no id comes back, the id falls back to 32.
        /// </summary>
        private byte ResolveProductId(MappingInput input) =>
            input.MachineProfile.spreader?.configuration?.argusXt == true && participants.ClientInfo?.ActiveProductIds.ForDatabase(0) is byte activeProductId
                ? activeProductId
                : FERTILIZER_PRODUCTS_DATABASEID;

        /// <summary>
        /// Order matters: the registry keeps the first mapper per key, so earlier mappings win on
        /// duplicate keys.
        /// </summary>
        private static IEnumerable<Mapping> CreateMappings(PropertiesRegistry registry)
        {
            yield return new CommonMapping(registry);
            yield return new ZxtsMapping(registry);
            yield return new ArgusXTMapping(registry);
            yield return new ZavSchaufelMapping(registry);
            yield return new ZavLimiterMapping(registry);
            yield return new ZavHydroMapping(registry);
        }

        private static void Register(IEnumerable<Mapping> mappings, MappingInput input)
        {
            foreach (Mapping mapping in mappings)
            {
                if (mapping.CanMap(input))
                {
                    mapping.Register(input);
                }
            }
        }
    }
}
