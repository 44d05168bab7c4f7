/*
 * Reads or replaces a single corner of a CornerRadius, letting callers pick the corner with the
 * Corner enum instead of a named property.
 */
using System;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Internals
{
	internal static class CornerRadiusExtensions
	{
		public static double Get(this CornerRadius radius, Corner corner) =>
			corner switch
			{
				Corner.TopLeft => radius.TopLeft,
				Corner.TopRight => radius.TopRight,
				Corner.BottomLeft => radius.BottomLeft,
				Corner.BottomRight => radius.BottomRight,
				_ => throw new ArgumentOutOfRangeException(nameof(corner), corner, $"Unknown value {corner} for type {nameof(Corner)}")
			};

		/// <summary>
		/// Builds a new CornerRadius with one corner replaced and the other three copied; e.g.
		/// (4,4,4,4) with TopRight and 10 gives (4,10,4,4).
		/// </summary>
		public static CornerRadius With(this CornerRadius radius, Corner corner, double value) =>
			corner switch
			{
				Corner.TopLeft => new CornerRadius(value, radius.TopRight, radius.BottomLeft, radius.BottomRight),
				Corner.TopRight => new CornerRadius(radius.TopLeft, value, radius.BottomLeft, radius.BottomRight),
				Corner.BottomLeft => new CornerRadius(radius.TopLeft, radius.TopRight, value, radius.BottomRight),
				Corner.BottomRight => new CornerRadius(radius.TopLeft, radius.TopRight, radius.BottomLeft, value),
				_ => throw new ArgumentOutOfRangeException(nameof(corner), corner, $"Unknown value {corner} for type {nameof(Corner)}")
			};
	}
}
