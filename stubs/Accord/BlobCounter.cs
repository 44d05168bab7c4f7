// Stands in for Accord.Imaging's BlobCounter and Blob (Accord.Imaging package not served): finds the
// 8-connected groups of non-black pixels.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Accord.Imaging
{
    public class Blob
    {
        public int ID { get; internal set; }

        /// <summary>Number of pixels.</summary>
        public int Area { get; internal set; }

        public Rectangle Rectangle { get; internal set; }

        /// <summary>Angle of the blob's long axis in degrees, 0 to 180, counted from the x axis towards y.</summary>
        public double Orientation { get; internal set; }
    }

    public class BlobCounter
    {
        Blob[] blobs = Array.Empty<Blob>();

        public BlobCounter(UnmanagedImage image) => ProcessImage(image);

        public Blob[] GetObjectsInformation() => (Blob[])blobs.Clone();

        public void ProcessImage(UnmanagedImage image)
        {
            int width = image.Width, height = image.Height, bpp = image.BytesPerPixel;
            var foreground = new bool[width * height];
            for (int y = 0; y < height; y++)
            {
                var row = image.Row(y);
                for (int x = 0; x < width; x++)
                    for (int c = 0; c < bpp; c++)
                        foreground[y * width + x] |= row[x * bpp + c] != 0;
            }

            var labelled = new bool[width * height];
            var found = new List<Blob>();
            var stack = new Stack<int>();
            for (int start = 0; start < foreground.Length; start++)
            {
                if (!foreground[start] || labelled[start])
                    continue;

                int area = 0, left = width, top = height, right = -1, bottom = -1;
                double sx = 0, sy = 0, sxx = 0, syy = 0, sxy = 0;
                labelled[start] = true;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    var p = stack.Pop();
                    int x = p % width, y = p / width;
                    area++;
                    left = System.Math.Min(left, x); right = System.Math.Max(right, x);
                    top = System.Math.Min(top, y); bottom = System.Math.Max(bottom, y);
                    sx += x; sy += y; sxx += (double)x * x; syy += (double)y * y; sxy += (double)x * y;
                    for (int ny = System.Math.Max(y - 1, 0); ny <= System.Math.Min(y + 1, height - 1); ny++)
                        for (int nx = System.Math.Max(x - 1, 0); nx <= System.Math.Min(x + 1, width - 1); nx++)
                        {
                            var n = ny * width + nx;
                            if (foreground[n] && !labelled[n])
                            {
                                labelled[n] = true;
                                stack.Push(n);
                            }
                        }
                }

                // Long axis from the second central moments.
                double mx = sx / area, my = sy / area;
                double mu20 = sxx / area - mx * mx, mu02 = syy / area - my * my, mu11 = sxy / area - mx * my;
                var angle = 0.5 * System.Math.Atan2(2 * mu11, mu20 - mu02) * 180 / System.Math.PI;
                found.Add(new Blob
                {
                    ID = found.Count + 1,
                    Area = area,
                    Rectangle = new Rectangle(left, top, right - left + 1, bottom - top + 1),
                    Orientation = angle < 0 ? angle + 180 : angle
                });
            }
            blobs = found.ToArray();
        }
    }
}
