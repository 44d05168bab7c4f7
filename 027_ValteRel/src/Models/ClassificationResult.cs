/*
 * Immutable holder pairing a classifier's float output for one tile with that tile's width and
 * height.
 */
namespace ValteRel.Models {
    public sealed class ClassificationResult {
        public ClassificationResult(float[] value, int width, int height) {
            Value = value;
            Width = width;
            Height = height;
        }

        public float[] Value { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
