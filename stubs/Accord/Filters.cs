// Stands in for the Accord.Imaging.Filters the code calls (Accord.Imaging package not served): each works on
// 8 bpp grayscale images, and the point filters on 24 bpp RGB ones channel by channel.
using System;
using System.Drawing.Imaging;

namespace Accord.Imaging.Filters
{
    public interface IFilter
    {
        UnmanagedImage Apply(UnmanagedImage image);
    }

    public interface IInPlaceFilter
    {
        void ApplyInPlace(UnmanagedImage image);
    }

    /// <summary>A filter that changes each byte on its own; Apply works on a copy.</summary>
    public abstract class BasePointFilter : IFilter, IInPlaceFilter
    {
        public UnmanagedImage Apply(UnmanagedImage image)
        {
            var copy = image.Clone();
            ApplyInPlace(copy);
            return copy;
        }

        public virtual void ApplyInPlace(UnmanagedImage image)
        {
            var map = Map(image);
            for (int y = 0; y < image.Height; y++)
            {
                var row = image.Row(y);
                for (int i = 0; i < row.Length; i++)
                    row[i] = map[row[i]];
            }
        }

        /// <summary>The new value of each of the 256 byte values.</summary>
        protected abstract byte[] Map(UnmanagedImage image);

        protected static byte[] MapOf(Func<int, int> f)
        {
            var map = new byte[256];
            for (int v = 0; v < 256; v++)
                map[v] = (byte)System.Math.Clamp(f(v), 0, 255);
            return map;
        }
    }

    /// <summary>Stretches InGray linearly onto OutGray; values outside InGray go to OutGray's ends.</summary>
    public class LevelsLinear : BasePointFilter
    {
        public IntRange InGray { get; set; } = new IntRange(0, 255);

        public IntRange OutGray { get; set; } = new IntRange(0, 255);

        protected override byte[] Map(UnmanagedImage image) => MapOf(v =>
            v <= InGray.Min ? OutGray.Min
            : v >= InGray.Max ? OutGray.Max
            : OutGray.Min + (int)System.Math.Round((double)(v - InGray.Min) * OutGray.Length / InGray.Length));
    }

    /// <summary>Values at or above ThresholdValue become 255, the others 0.</summary>
    public class Threshold : BasePointFilter
    {
        public Threshold(int threshold) => ThresholdValue = threshold;

        public int ThresholdValue { get; set; }

        protected override byte[] Map(UnmanagedImage image) => MapOf(v => v >= ThresholdValue ? 255 : 0);
    }

    /// <summary>Applies its filters one after the other; the source image is left as it was.</summary>
    public class FiltersSequence : IFilter
    {
        readonly IFilter[] filters;

        public FiltersSequence(params IFilter[] filters) => this.filters = filters;

        public UnmanagedImage Apply(UnmanagedImage image)
        {
            if (filters.Length == 0)
                throw new InvalidOperationException("The sequence holds no filter.");
            var current = image;
            foreach (var filter in filters)
            {
                var next = filter.Apply(current);
                if (current != image)
                    current.Dispose();
                current = next;
            }
            return current;
        }
    }
}
