/*
 * Builds ValueOrFallback pairs from nullable values. Doubles are narrowed to float, so both the
 * value and the fallback lose precision, while a null value stays null.
 */
using System;

namespace SpreaderToolbox.ProductDatabase.Mappings;

internal static class ValueOrFallbackExtensions {
	public static ValueOrFallback<float> ValueOrFallback(this double? value, double fallback = 0d) {
		return new(value == null ? null : (float?)value.Value, (float)fallback);
	}

	public static ValueOrFallback<T> ValueOrFallback<T>(this T? value, T fallback = default(T))
		where T : struct, IConvertible {
		return new(value, fallback);
	}
}
