/*
 * Base for the mappings. Each one uses CanMap to decide whether it applies to an input and, if it
 * does, adds its property mappers to the registry it shares with the other mappings.
 */
using System.Collections.Generic;
using SpreaderToolbox.ProductDatabase.CommonTypes;

#nullable enable

namespace SpreaderToolbox.ProductDatabase.Mappings
{
    internal abstract class Mapping
    {
        protected PropertiesRegistry Registry { get; }

        protected Mapping(PropertiesRegistry registry) => Registry = registry;

        public abstract bool CanMap(MappingInput input);

        public abstract void Register(MappingInput input);

        /// <summary>
        /// Returns itself so it can sit inside a LINQ Select. The keys are removed from the shared
        /// registry, not only from this mapping's entries.
        /// </summary>
        public Mapping Remove(IReadOnlyList<ProductPropertyKey> keysToRemove)
        {
            foreach (ProductPropertyKey key in keysToRemove)
            {
                Registry.Remove(key);
            }

            return this;
        }
    }
}
