using System;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.SelmeRo.BasicCalculation.Public
{
    public static class Interpolate
    {
        /// <summary>
        /// Linear interpolation over the points sorted by x; NaN outside their range.
        /// </summary>
        public static double Interpolate1D<T>(this IEnumerable<T> src, Func<T, double> x, Func<T, double> y, double xValue)
        {
            var points = src.Select(p => new[] { x(p), y(p) }).OrderBy(p => p[0]).ToList();
            for (var i = 0; i < points.Count; ++i)
            {
                if (points[i][0] == xValue)
                    return points[i][1];
                if (i > 0 && points[i - 1][0] < xValue && xValue < points[i][0])
                {
                    // An end point at double.MinValue or MaxValue holds its value beyond its neighbour.
                    if (points[i - 1][0] == double.MinValue)
                        return points[i - 1][1];
                    if (points[i][0] == double.MaxValue)
                        return points[i][1];
                    return points[i - 1][1] + (points[i][1] - points[i - 1][1]) * (xValue - points[i - 1][0]) / (points[i][0] - points[i - 1][0]);
                }
            }
            return double.NaN;
        }
    }
}
