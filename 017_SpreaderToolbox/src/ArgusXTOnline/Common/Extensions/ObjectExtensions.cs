using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SpreaderToolbox.ArgusXTOnline.Common.Extensions;

public static class ObjectExtensions
{
    /// <summary>
    /// The values of the public instance properties of <paramref name="source"/> that are a
    /// <typeparamref name="T"/>; properties holding null are skipped.
    /// </summary>
    public static IEnumerable<T> PropertyValuesOfType<T>(this object source)
        => source.GetType()
                 .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                 .Where(p => p.GetIndexParameters().Length == 0 && typeof(T).IsAssignableFrom(p.PropertyType))
                 .Select(p => p.GetValue(source))
                 .OfType<T>();
}
