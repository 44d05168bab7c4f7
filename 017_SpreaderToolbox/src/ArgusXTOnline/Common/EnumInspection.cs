using System;
using System.Linq;

namespace SpreaderToolbox.ArgusXTOnline.Common;

/// <summary>
/// The lowest and highest declared member of an enum, as the bounds of a field carrying it.
/// </summary>
public static class EnumInspection
{
    public static T MinValue<T>() where T : struct, System.Enum => System.Enum.GetValues(typeof(T)).Cast<T>().Min();

    public static T MaxValue<T>() where T : struct, System.Enum => System.Enum.GetValues(typeof(T)).Cast<T>().Max();
}
