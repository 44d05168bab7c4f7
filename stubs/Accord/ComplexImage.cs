// Stands in for Accord.Imaging.ComplexImage and Accord.Imaging.ComplexFilters.IComplexFilter (Accord.Imaging
// package not served): the members a complex filter reads of a grayscale image held as complex numbers.
using System.Numerics;

namespace Accord.Imaging.ComplexFilters
{
    public interface IComplexFilter
    {
    }
}

namespace Accord.Imaging
{
    public class ComplexImage
    {
        public int Width { get; }

        public int Height { get; }

        /// <summary>The values, indexed [y, x].</summary>
        public Complex[,] Data { get; }

        public bool FourierTransformed { get; }
    }
}
