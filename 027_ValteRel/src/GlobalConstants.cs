/*
 * Shared settings: the 256-pixel tile side, the 1080×1920 frame that mat predictions are scaled
 * to, the 5× downsampling factor and two translucent overlay colours.
 */
using SkiaSharp;

namespace ValteRel {
    public static class GlobalConstants {
        //Images for NN
        public const short DEFAULT_IMAGE_SIZE = 256;

        // Image Capturing
        public const int DEFAULT_IMAGE_HEIGHT_RECOGNITION = 1920;

        public const int DEFAULT_IMAGE_WIDTH_RECOGNITION = 1080;

        //MatRecognition
        public const byte SCALING_FACTOR = 5;

        /// <summary>
        /// Tolerance used when comparing integer loop counters with the double step counts in
        /// ImageCropping.
        /// </summary>
        public const double FLOATING_POINT_VARIANCE = 0.01;

        //Mat Recognition
        public const byte DEFAULT_BYTES_PER_PIXEL = 4;

        public static readonly SKColor BACKGROUND_COLOR_DEFAULT = SKColors.Black.WithAlpha(60);

        public static readonly SKColor FOREGROUND_COLOR_DEFAULT = SKColors.Orange.WithAlpha(180);
    }
}
