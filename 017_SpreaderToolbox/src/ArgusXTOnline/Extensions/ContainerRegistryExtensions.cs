/*
 * Registers a fixed set of instances in the Prism container as one IEnumerable<T>, so consumers
 * resolve the whole collection at once.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Prism.Ioc;

namespace SpreaderToolbox.ArgusXTOnline.Extensions
{
    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterEnumerable<T>(this IContainerRegistry registry, params T[] instances) {
            return registry.RegisterInstance<IEnumerable<T>>(ImmutableList.Create(instances));
        }
    }
}
