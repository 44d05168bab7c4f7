/*
 * Holds one property mapper per ushort key. The mappings fill it, and it is then used to move
 * values out of a MappingInput into a PropertiesBuilder, or from a stored product back into the
 * input.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;
using System.Collections.Concurrent;
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox.ProductDatabase
{
    internal sealed class PropertiesRegistry
    {
        private readonly ConcurrentDictionary<ushort, IMappedProperty> properties = new ConcurrentDictionary<ushort, IMappedProperty>();

        /// <summary>
        /// Constructs T from args by reflection, so T needs a constructor matching them. TryAdd
        /// keeps the first mapper for a key; a later Add with the same key still builds an instance
        /// and then discards it.
        /// </summary>
        internal PropertiesRegistry Add<T>(params object[] args) where T : IMappedProperty
        {
            IMappedProperty instance = (IMappedProperty) Activator.CreateInstance(typeof(T), args)!;

            ProductPropertyKey key = instance.ProductPropertyKey;
            properties.TryAdd(key.Key, instance);

            return this;
        }

        internal PropertiesRegistry Remove(ProductPropertyKey productPropertyKey)
        {
            properties.TryRemove(productPropertyKey.Key, out _);

            return this;
        }

        public void MapOutgoing(MappingInput input, PropertiesBuilder builder)
        {
            // ConcurrentDictionary gives no ordering guarantee, so mappers cannot rely on running
            // in registration order.
            foreach (IMappedProperty property in properties.Values)
            {
                property.Read(input, builder);
            }
        }

        public void MapIncoming(IProduct products, MappingInput input)
        {
            foreach (IProductProperty property in products.Properties)
            {
                // Properties whose keys were never registered, or were removed, are skipped
                // silently.
                if (properties.TryGetValue(property.Key, out IMappedProperty? registered))
                {
                    registered.Write(property, input);
                }
            }
        }
    }
}
