/*
 * Locates the mat in a photo by either of two paths. Both return MatCoordinates whose IsValid is
 * set only when every point is non-zero and the bounds are in order. The pixel path downsamples
 * the image by SCALING_FACTOR into a one-channel map of one colour byte minus another, then
 * stretches and thresholds it with Accord filters. It takes the centre of the largest blob and
 * walks outward from there over the downsampled pixels until dark runs appear, so its coordinates
 * stay at 1/5 scale. The prediction path reads a ten-value network output as four x,y points
 * scaled to 1080×1920 and takes, for each side, the larger of two candidate values.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Accord.Imaging;
using Accord.Imaging.Filters;
using SkiaSharp;
using ValteRel.ImageManipulation.Converter;
using ValteRel.Models;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValteRel.ImageManipulation.Recognition {
    public static class MatFinder {
        /// <summary>
        /// Darkness limit for each byte in EmitBounding, and also the minimum range forced on the
        /// levels stretch.
        /// </summary>
        private const int PIXEL_RGB_THRESHOLD = 30;

        /// <summary>
        /// Width and height are the full image size. The returned coordinates lie in the
        /// downsampled grid, which ImageCropping.CalculateCroppingValues scales back up.
        /// </summary>
        public static MatCoordinates GetMatPosition(byte[] rgbData, int width, int height, bool isRgb) {
            var (biggestBlob, imageData, newHeight, newWidth) = GetRectangleWithAccord(rgbData, width, height, isRgb);
            return CalculateMatCoordinates(biggestBlob, newHeight, newWidth, imageData);
        }

        /// <summary>
        /// Indices 0–7 are read as x,y pairs in fractions of the frame, and index 9 is checked
        /// below. The midpoint comes from a rectangle spanning x at index 0 to x at index 2, and y
        /// at index 1 to y at index 5.
        /// </summary>
        public static MatCoordinates GetMatPosition(float[] predictions) {
            if(predictions.Length != 10) {
                throw new FormatException(string.Format("Format of predictions is not correct : expected : {0} but got : {1}", 10, predictions.Length));
            }
            // Rejects the output when the last value exceeds 0.99. OnnxRunner separately requires
            // the second-to-last value to reach 0.99 before calling.
            if(predictions[9] > 0.99) {
                throw new Exception("Probability is too low, possible no mat");
            }
            // Example: predictions[0] = 0.25 and predictions[2] = 0.75 give left 270 and width
            // 810−270 = 540, so MidPointX = 540/2 + 270 = 540.
            var tempLeftBounding = (int)System.Math.Ceiling(predictions[0] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION);
            var tempWidth = (int)System.Math.Ceiling(predictions[2] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION) - tempLeftBounding;
            var tempTop = (int)System.Math.Ceiling(predictions[1] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION);
            var tempHeight = (int)System.Math.Ceiling(predictions[5] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION) - tempTop;
            var rectangle = new Rectangle(tempLeftBounding, tempTop, tempWidth, tempHeight);
            var matCoordinates = new MatCoordinates() {
                MidPointX = (rectangle.Right - rectangle.Left) / 2 + rectangle.Left,
                MidPointY = (rectangle.Bottom - rectangle.Top) / 2 + rectangle.Top,
                IsValid = false
            };
            // MatCoordinates is a struct, so CheckBounding fills a copy and returns it, and the
            // copy must be assigned back.
            matCoordinates = CheckBounding(predictions, matCoordinates);
            // A zero anywhere or inverted bounds leave IsValid false; the coordinates are returned
            // either way, with no exception.
            if(matCoordinates.MidPointX != 0 &&
               matCoordinates.MidPointY != 0 &&
               matCoordinates.LeftBoundPoint != 0 &&
               matCoordinates.RightBoundPoint != 0 &&
               matCoordinates.TopBoundPoint != 0 &&
               matCoordinates.BottomBoundPoint != 0 &&
               matCoordinates.TopBoundPoint < matCoordinates.BottomBoundPoint &&
               matCoordinates.LeftBoundPoint < matCoordinates.RightBoundPoint) {
                matCoordinates.IsValid = true;
            }
            return matCoordinates;
        }

        /// <summary>
        /// For each side, two values are scaled and compared. When they differ by more than 0.01
        /// pixel, both branches add the absolute difference to the smaller one, so the result is
        /// the ceiling of the larger. Top uses indices 1 and 3, bottom 5 and 7, left 0 and 6, right
        /// 2 and 4. Example: 0.10 and 0.12 scaled by 1920 give 192 and 230.4, so the top becomes
        /// 231.
        /// </summary>
        private static MatCoordinates CheckBounding(float[] predictions, MatCoordinates matCoordinates) {
            if(System.Math.Abs(predictions[1] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION - predictions[3] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION) > 0.01) {
                double diff = predictions[1] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION - predictions[3] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION;
                if(diff < 0) {
                    diff = diff * -1;
                    matCoordinates.TopBoundPoint = (int)System.Math.Ceiling(predictions[1] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION + diff);
                }
                else {
                    matCoordinates.TopBoundPoint = (int)System.Math.Ceiling(predictions[3] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION + diff);
                }
            }
            else {
                matCoordinates.TopBoundPoint = (int)System.Math.Ceiling(predictions[1] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION);
            }
            if(System.Math.Abs(predictions[5] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION - predictions[7] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION) > 0.01) {
                double diff = predictions[5] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION - predictions[7] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION;
                if(diff < 0) {
                    diff = diff * -1;
                    matCoordinates.BottomBoundPoint = (int)System.Math.Ceiling(predictions[5] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION + diff);
                }
                else {
                    matCoordinates.BottomBoundPoint = (int)System.Math.Ceiling(predictions[7] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION + diff);
                }
            }
            else {
                matCoordinates.BottomBoundPoint = (int)System.Math.Ceiling(predictions[5] * GlobalConstants.DEFAULT_IMAGE_HEIGHT_RECOGNITION);
            }
            if(System.Math.Abs(predictions[0] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION - predictions[6] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION) > 0.01) {
                double diff = predictions[0] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION - predictions[6] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION;
                if(diff < 0) {
                    diff = diff * -1;
                    matCoordinates.LeftBoundPoint = (int)System.Math.Ceiling(predictions[0] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION + diff);
                }
                else {
                    matCoordinates.LeftBoundPoint = (int)System.Math.Ceiling(predictions[6] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION + diff);
                }
            }
            else {
                matCoordinates.LeftBoundPoint = (int)System.Math.Ceiling(predictions[0] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION);
            }
            if(System.Math.Abs(predictions[2] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION - predictions[4] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION) > 0.01) {
                double diff = predictions[2] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION - predictions[4] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION;
                if(diff < 0) {
                    diff = diff * -1;
                    matCoordinates.RightBoundPoint = (int)System.Math.Ceiling(predictions[2] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION + diff);
                }
                else {
                    matCoordinates.RightBoundPoint = (int)System.Math.Ceiling(predictions[4] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION + diff);
                }
            }
            else {
                matCoordinates.RightBoundPoint = (int)System.Math.Ceiling(predictions[2] * GlobalConstants.DEFAULT_IMAGE_WIDTH_RECOGNITION);
            }
            return matCoordinates;
        }

        /// <summary>
        /// Builds an 8-bit image at 1/5 size from every fifth pixel of the 4-byte-per-pixel buffer,
        /// so a 1080×1920 photo gives a 216×384 map. It then returns the largest blob found after
        /// levels and threshold, together with that map's bytes and size.
        /// </summary>
        private static (Rectangle biggestBlob, byte[] imageData, int newHeight, int newWidth) GetRectangleWithAccord(byte[] rgbData, int width, int height, bool isRgb) {
            var unmanagedImage = UnmanagedImage.Create(width / GlobalConstants.SCALING_FACTOR, height / GlobalConstants.SCALING_FACTOR, PixelFormat.Format8bppIndexed);
            if(unmanagedImage == null) {
                throw new NullReferenceException("Downsized unmanaged image can't be null");
            }
            var imageArrayPosition = new ImageArrayPosition(height, width);
            byte minValue = 255;
            byte maxValue = 0;
            // The contrast range is measured only strictly within 100 full-resolution pixels of
            // the centre, so the centre region alone sets the stretch below.
            var safezoneLeftBound = width / 2 - 100;
            var safezoneRightBound = width / 2 + 100;
            var safezoneTopBound = height / 2 - 100;
            var safezoneBottomBound = height / 2 + 100;
            for(var y = 0; y < height; y += GlobalConstants.SCALING_FACTOR) {
                for(var x = 0; x < width; x += GlobalConstants.SCALING_FACTOR) {
                    var i = imageArrayPosition.GetPosition(x, y);
                    byte newValue;
                    if(isRgb) {
                        // Each sample is the byte at offset 2 minus the byte at offset 1, clamped
                        // at zero; in Rgba8888 order that is blue minus green. The other branch
                        // uses offset 0 in place of offset 2.
                        newValue = (rgbData[i + 2] - rgbData[i + 1]) < 0 ? (byte)0 : (byte)(rgbData[i + 2] - rgbData[i + 1]);
                    }
                    else {
                        newValue = (rgbData[i] - rgbData[i + 1]) < 0 ? (byte)0 : (byte)(rgbData[i] - rgbData[i + 1]);
                    }
                    if(x > safezoneLeftBound && x < safezoneRightBound && y > safezoneTopBound && y < safezoneBottomBound) {
                        minValue = newValue < minValue ? newValue : minValue;
                        maxValue = newValue > maxValue ? newValue : maxValue;
                    }
                    unmanagedImage.SetPixel(x / GlobalConstants.SCALING_FACTOR, y / GlobalConstants.SCALING_FACTOR, newValue);
                }
            }
            // The upper end of the stretch is lowered by 20, then widened to at least 30 above the
            // minimum, capped at 255. Example: min 5 and max 22 give max 2, then 35.
            if(maxValue > 19) {
                maxValue -= 20;
            }
            if(maxValue - minValue < PIXEL_RGB_THRESHOLD) {
                maxValue = minValue + PIXEL_RGB_THRESHOLD > 255 ? (byte)255 : (byte)(minValue + PIXEL_RGB_THRESHOLD);
            }
            // LevelsLinear maps the min..max range onto the full gray range, and the threshold at
            // 100 then splits the map into blobs and background.
            var levelsLinear = new LevelsLinear() {
                InGray = new Accord.IntRange(minValue, maxValue)
            };
            var threshold = new Threshold(100);
            var sequence = new FiltersSequence(levelsLinear, threshold);
            var result = sequence.Apply(unmanagedImage);
            // The blob search runs on the filtered result, which is disposed right after it. The
            // bytes handed to the edge walk come from unmanagedImage, not from the thresholded
            // image.
            var blobCounter = new BlobCounter(result);
            var list = blobCounter.GetObjectsInformation()?.OrderByDescending(x => x?.Area).FirstOrDefault();
            result.Dispose();
            // Finding no blob at all is raised as an exception, which OnnxRunner turns into an
            // error result.
            if(list == null) {
                throw new NullReferenceException("biggestBlob can't be null");
            }
            var imageData = unmanagedImage.ToSkBitmap().Bytes;
            var newWidth = unmanagedImage.Width;
            var newHeight = unmanagedImage.Height;
            unmanagedImage.Dispose();
            return (list.Rectangle, imageData, newHeight, newWidth);
        }

        /// <summary>
        /// Coordinates here are in the downsampled grid. The midpoint of the blob rectangle starts
        /// four straight walks, each limited by the image size on its axis. Rectangle left 40 and
        /// right 200 give MidPointX 160/2 + 40 = 120.
        /// </summary>
        private static MatCoordinates CalculateMatCoordinates(Rectangle rectangle, int imageHeight, int imageWidth, byte[] imageData) {
            var mattCoordinates = new MatCoordinates() {
                MidPointX = (rectangle.Right - rectangle.Left) / 2 + rectangle.Left,
                MidPointY = (rectangle.Bottom - rectangle.Top) / 2 + rectangle.Top,
                IsValid = false
            };
            var imageArrayPosition = new ImageArrayPosition(imageHeight, imageWidth);
            // The left and right walks move x along row MidPointY up to imageWidth. The top and
            // bottom walks pass the indices swapped, so they move y along column MidPointX up to
            // imageHeight.
            mattCoordinates.LeftBoundPoint = EmitBounding(imageData, imageArrayPosition, mattCoordinates.MidPointX, mattCoordinates.MidPointY, true, false, imageWidth);
            
            mattCoordinates.RightBoundPoint = EmitBounding(imageData, imageArrayPosition, mattCoordinates.MidPointX, mattCoordinates.MidPointY, true, true, imageWidth);
            mattCoordinates.TopBoundPoint = EmitBounding(imageData, imageArrayPosition, mattCoordinates.MidPointY, mattCoordinates.MidPointX, false, false, imageHeight);
            mattCoordinates.BottomBoundPoint = EmitBounding(imageData, imageArrayPosition, mattCoordinates.MidPointY, mattCoordinates.MidPointX, false, true, imageHeight);
            if(mattCoordinates.MidPointX != 0 &&
               mattCoordinates.MidPointY != 0 &&
               mattCoordinates.LeftBoundPoint != 0 &&
               mattCoordinates.RightBoundPoint != 0 &&
               mattCoordinates.TopBoundPoint != 0 &&
               mattCoordinates.BottomBoundPoint != 0 &&
               mattCoordinates.TopBoundPoint < mattCoordinates.BottomBoundPoint &&
               mattCoordinates.LeftBoundPoint < mattCoordinates.RightBoundPoint) {
                mattCoordinates.IsValid = true;
            }
            return mattCoordinates;
        }

        /// <summary>
        /// Walks from the centre until a dark pixel is followed by 10 more dark pixels and returns
        /// where that dark run began; any bright pixel restarts the run. A scan that reaches the image
        /// border (length along its axis) with no dark run begun returns the first index outside it.
        /// </summary>
        private static int EmitBounding(byte[] imageData, ImageArrayPosition imageArrayPosition, int runningIndex, int fixIndex, bool isX, bool positive, int length) {
            var result = 0;
            var stayValue = 0;
            do {
                var i = isX ? imageArrayPosition.GetPosition(runningIndex, fixIndex) : imageArrayPosition.GetPosition(fixIndex, runningIndex);
                var r = imageData[i];
                var g = imageData[i + 1];
                var b = imageData[i + 2];
                // A pixel counts as dark when each of its first three bytes is 30 or less. A run
                // starting at index 0 sets result to 0, which reads the same as no run.
                if(r <= PIXEL_RGB_THRESHOLD && g <= PIXEL_RGB_THRESHOLD && b <= PIXEL_RGB_THRESHOLD && result == 0) {
                    result = runningIndex;
                }
                else if(r <= PIXEL_RGB_THRESHOLD && g <= PIXEL_RGB_THRESHOLD && b <= PIXEL_RGB_THRESHOLD && result != 0) {
                    stayValue++;
                }
                else {
                    result = 0;
                }
                if(positive) {
                    runningIndex++;
                }
                else {
                    runningIndex--;
                }
            } while(stayValue < 10 && runningIndex >= 0 && runningIndex < length);
            return result == 0 ? runningIndex : result;
        }
    }
}
