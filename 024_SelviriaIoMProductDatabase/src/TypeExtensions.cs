using System;
using System.Linq;

namespace Selviria.IoM.ProductDatabase
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Whether the type implements the interface; an open generic interface matches any of its
        /// closed forms.
        /// </summary>
        public static bool Implements(this Type type, Type interfaceType)
            => type.GetInterfaces().Any(i => i == interfaceType || (interfaceType.IsGenericTypeDefinition && i.IsGenericType && i.GetGenericTypeDefinition() == interfaceType));
    }
}
