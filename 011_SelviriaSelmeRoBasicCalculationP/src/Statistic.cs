using System;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.SelmeRo.BasicCalculation.Public
{
    public static class Statistic
    {
        /// <summary>
        /// Returns the weighted average of a series of values.
        /// </summary>
        public static double WeightedAverage<T>(this IEnumerable<T> records, Func<T, double> value, Func<T, double> weight)
        {
            // The records are materialised once because they are enumerated twice below.
            var temprecords = records as IList<T> ?? records.ToList();
            var valsum = temprecords.AsParallel().Sum(x => value(x) * weight(x));
            var weightsum = temprecords.AsParallel().Sum(weight);
            // A zero weight sum, including empty input, gives NaN instead of dividing by zero.
            return weightsum != 0 ? valsum / weightsum : double.NaN;
        }

        /// <summary>
        /// Returns the weighted average of a series of values.
        /// </summary>
        public static double? WeightedAverage<T>(this IEnumerable<T> records, Func<T, double?> value, Func<T, double?> weight)
        {
            var temprecords = records as IList<T> ?? records.ToList();
            var valsum = temprecords.AsParallel().Sum(x =>
                    {
                        var w = value(x);
                        var y = weight(x);
                        // A record missing either value or weight adds nothing to the numerator,
                        // yet its weight still counts in the denominator when it has one.
                        return w.HasValue && y.HasValue ? w.Value * y.Value : (double?)null;
                    });
            var weightsum = temprecords.AsParallel().Sum(weight);
            return weightsum != 0 ? valsum / weightsum : (double?)double.NaN;
        }

        /// <summary>
        /// Returns the weighted variance of a series of values.
        /// </summary>
        public static double WeightedVariance<T>(this IEnumerable<T> records, Func<T, double> value, Func<T, double> weight)
        {
            var temprecords = records as IList<T> ?? records.ToList();
            // need to get the mean for making the varience.
            var mean = WeightedAverage(temprecords, value, weight);
            var topSum = temprecords.AsParallel().Sum(x => (Math.Pow(value(x) - mean, 2) * weight(x)));
            var botSum = temprecords.AsParallel().Sum(weight);
            // Math.Abs keeps the result non-negative when negative weights make the quotient
            // negative.
            return botSum != 0 ? Math.Abs(topSum / botSum) : double.NaN;
        }

        /// <summary>
        /// Returns the weighted standard deviation of a series of values.
        /// </summary>
        public static double WeightedStdDeviation<T>(this IEnumerable<T> records, Func<T, double> value, Func<T, double> weight)
        {
            var deviation = WeightedVariance(records, value, weight);
            return Math.Sqrt(deviation);
        }

        /// <summary>
        /// https://influxdb.com/docs/v0.9/query_language/functions.html#percentile
        /// Similar to the PERCENTILE function found in many popular spreadsheet programs, 
        /// PERCENTILE(field, N) returns the value that follows N percent of the values in field. 
        /// </summary>
        /// <param name="q">circa Percentages beween 0 und 1</param>
        public static IDictionary<double, double> Percentile<T>(this IEnumerable<T> records, Func<T, double> value, Func<T, double> weight, IEnumerable<double> q)
        {
            var temprecords = records.ToList();

            // A single record returns its value for every fraction, since there is nothing to
            // interpolate between.
            if (temprecords.ToList().Count == 1)
                return q.ToDictionary(d => d, d => value(temprecords.First()));

            var objects = temprecords.OrderBy(value).ToList();

            double incsum = 0;
            double maxsum = 0; // to be independant of the weight function
            double nextvalue = 0; // for geting the mean between the value and the next value
            var cumsumList = new List<double[]>();
            for (var i = 0; i < objects.Count; ++i)
            {
                incsum += weight(objects[i]);

                // A negative weight can lower the running sum; such points are skipped so the
                // stored cumulative sums never decrease, as the interpolation needs.
                if (incsum >= maxsum)
                {
                    maxsum = incsum; // if incsum is smaller then there is a decrease at this point and this is not necessary

                    if (i < objects.Count - 1)
                        nextvalue = value(objects[i + 1]);

                    // Each point is placed at the midpoint of its value and the next one; for the
                    // last record nextvalue keeps the value set for the previous point.
                    cumsumList.Add(new[] { (value(objects[i]) + nextvalue) / 2, incsum });
                }
            }

            return q.ToDictionary(
                d => d,
                d => Interpolate.Interpolate1D(
                    cumsumList.AsParallel(),
                    xy => xy[1],
                    xy => xy[0], maxsum * d));
        }

        /// <summary>
        /// Returns the mean of a series of values.
        /// </summary>
        public static double Mean<T>(this IEnumerable<T> records, Func<T, double> value)
        {
            var temprecords = records as IList<T> ?? records.ToList();
            var n = temprecords.Sum(value);
            // Empty input gives NaN.
            return temprecords.Any() ? n / temprecords.Count : double.NaN;
        }

        /// <summary>
        /// Returns the varience of a series of values. 
        /// </summary>
        public static double Variance<T>(this IEnumerable<T> records, Func<T, double> value, int ddof = 0)
        {
            var temprecords = records as IList<T> ?? records.ToList();
            var mean = Mean(temprecords, value);
            var n = temprecords.Sum(x => (Math.Pow(value(x) - mean, 2)));

            // ddof is subtracted from the count, so 1 gives the sample variance; a count not above
            // ddof gives NaN.
            var divideby = temprecords.Count - ddof;
            return divideby > 0 ? n / divideby : double.NaN;
        }

        /// <summary>
        /// This overload uses the given mean as it stands and does not check it against the data.
        /// </summary>
        public static double Variance<T>(this IEnumerable<T> records, Func<T, double> value, double mean, int ddof = 0)
        {
            var temprecords = records as IList<T> ?? records.ToList();
            var n = temprecords.Sum(x => (Math.Pow(value(x) - mean, 2)));

            var divideby = temprecords.Count - ddof;
            return divideby > 0 ? n / divideby : double.NaN;
        }

        /// <summary>
        /// Returns the standard deviation of a series of values.
        /// </summary>
        public static double StdDeviation<T>(this IEnumerable<T> records, Func<T, double> value, int ddof = 0) => Math.Sqrt(Variance(records, value, ddof));

        public static double StdDeviation<T>(this IEnumerable<T> records, Func<T, double> value, double mean, int ddof = 0) => Math.Sqrt(Variance(records, value, mean, ddof));
    }
}
