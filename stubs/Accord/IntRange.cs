// Stands in for Accord.IntRange (Accord package not served): an inclusive range of integers.
namespace Accord
{
    public struct IntRange
    {
        public IntRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; set; }

        public int Max { get; set; }

        public int Length => Max - Min;
    }
}
