using System;

namespace Selviria.SelmeRo.BasicCalculation
{
    public static class FindTools
    {
        /// <summary>
        /// Index of the value for which f is smallest; on a tie the first one wins.
        /// </summary>
        public static int ArgMinFunc(double[] values, Func<double, double> f)
        {
            var index = -1;
            var min = double.PositiveInfinity;
            for (var i = 0; i < values.Length; ++i)
            {
                var v = f(values[i]);
                if (index < 0 || v < min)
                {
                    index = i;
                    min = v;
                }
            }
            return index;
        }
    }
}
