/*
 * Turns mat coordinates into pixel bounds on a photo, stores the cropped mat as the display image
 * and cuts the same area into 256×256 tiles for the classifier. The two entry points differ only
 * in how they derive the bounds. The first scales MatFinder's downsampled coordinates up by
 * SCALING_FACTOR and insets them; the second widens coordinates already in image pixels and clamps
 * them to the bitmap. Both fill the shared CroppingValues first, because CropImageForDisplay and
 * CropImagesForNn read only that object, and the caller later reads its step counts to size its
 * own arrays.
 */
using System.Collections.Generic;
using System.Security.Principal;
using SkiaSharp;
using ValteRel.Models;

namespace ValteRel.ImageManipulation.Recognition {
    public static class ImageCropping {
        /// <summary>
        /// Full-resolution pixels by which each side is pulled inward after scaling.
        /// </summary>
        private const byte SAFETY_PIXEL_SPACING = 20;

        public static SKBitmap[] ExtractImagesForNn(this SKBitmap originalImage, MatCoordinates matCoordinates, ImageStorage imageStorage, CroppingValues croppingValues) {
            CalculateCroppingValues(matCoordinates, croppingValues);
            CropImageForDisplay(originalImage, imageStorage, croppingValues);
            return CropImagesForNn(originalImage, croppingValues);
        }

        public static SKBitmap[] ExtractImagesForNnAi(this SKBitmap originalImage, MatCoordinates matCoordinates, ImageStorage imageStorage, CroppingValues croppingValues) {
            CalculateCroppingValuesAi(matCoordinates, croppingValues);
            // Widening by 20 can push a bound past the bitmap, for example left 10 becomes −10 and
            // is clamped to 0. Clamping keeps the display crop and the tile rectangles inside the
            // image. The size and step counts are then recomputed from the clamped bounds.
            croppingValues.LeftBounding = System.Math.Max(croppingValues.LeftBounding, 0);
            croppingValues.TopBounding = System.Math.Max(croppingValues.TopBounding, 0);
            croppingValues.RightBounding = System.Math.Min(croppingValues.RightBounding, originalImage.Width);
            croppingValues.BottomBounding = System.Math.Min(croppingValues.BottomBounding, originalImage.Height);
            croppingValues.CroppedWidth = croppingValues.RightBounding - croppingValues.LeftBounding;
            croppingValues.CroppedHeight = croppingValues.BottomBounding - croppingValues.TopBounding;
            croppingValues.HorizontalSteps = System.Math.Ceiling((double)croppingValues.CroppedWidth / GlobalConstants.DEFAULT_IMAGE_SIZE);
            croppingValues.VerticalSteps = System.Math.Ceiling((double)croppingValues.CroppedHeight / GlobalConstants.DEFAULT_IMAGE_SIZE);
            CropImageForDisplay(originalImage, imageStorage, croppingValues);
            return CropImagesForNn(originalImage, croppingValues);
        }

        /// <summary>
        /// Mat points are in the 1/5-scale image that MatFinder analysed, so each is multiplied by
        /// 5 and moved 20 pixels inward. Left 40 and right 200 give 220 and 980, a width of 760 and
        /// ceil(760/256) = 3 horizontal steps.
        /// </summary>
        private static void CalculateCroppingValues(MatCoordinates mattCoordinates, CroppingValues croppingValues) {
            croppingValues.LeftBounding = mattCoordinates.LeftBoundPoint * GlobalConstants.SCALING_FACTOR + SAFETY_PIXEL_SPACING;
            croppingValues.RightBounding = mattCoordinates.RightBoundPoint * GlobalConstants.SCALING_FACTOR - SAFETY_PIXEL_SPACING;
            croppingValues.TopBounding = mattCoordinates.TopBoundPoint * GlobalConstants.SCALING_FACTOR + SAFETY_PIXEL_SPACING;
            croppingValues.BottomBounding = mattCoordinates.BottomBoundPoint * GlobalConstants.SCALING_FACTOR - SAFETY_PIXEL_SPACING;
            croppingValues.CroppedWidth = croppingValues.RightBounding - croppingValues.LeftBounding;
            croppingValues.CroppedHeight = croppingValues.BottomBounding - croppingValues.TopBounding;
            croppingValues.HorizontalSteps = System.Math.Ceiling((double)croppingValues.CroppedWidth / GlobalConstants.DEFAULT_IMAGE_SIZE);
            croppingValues.VerticalSteps = System.Math.Ceiling((double)croppingValues.CroppedHeight / GlobalConstants.DEFAULT_IMAGE_SIZE);
        }

        /// <summary>
        /// Moves each side 20 pixels outward without scaling, so bounds may lie outside the image
        /// until the caller clamps them.
        /// </summary>
        private static void CalculateCroppingValuesAi(MatCoordinates mattCoordinates, CroppingValues croppingValues) {
            croppingValues.LeftBounding = mattCoordinates.LeftBoundPoint - 20;
            croppingValues.RightBounding = mattCoordinates.RightBoundPoint + 20;
            croppingValues.TopBounding = mattCoordinates.TopBoundPoint - 20;
            croppingValues.BottomBounding = mattCoordinates.BottomBoundPoint + 20;
            croppingValues.CroppedWidth = croppingValues.RightBounding - croppingValues.LeftBounding;
            croppingValues.CroppedHeight = croppingValues.BottomBounding - croppingValues.TopBounding;
            croppingValues.HorizontalSteps = System.Math.Ceiling((double)croppingValues.CroppedWidth / GlobalConstants.DEFAULT_IMAGE_SIZE);
            croppingValues.VerticalSteps = System.Math.Ceiling((double)croppingValues.CroppedHeight / GlobalConstants.DEFAULT_IMAGE_SIZE);
        }

        private static void CropImageForDisplay(SKBitmap originalImage, ImageStorage imageStorage, CroppingValues croppingValues) {
            var result = new SKBitmap();
            // SKRectI takes left, top, right and bottom, so the display crop spans exactly the
            // computed bounds.
            var rect = new SKRectI(croppingValues.LeftBounding, croppingValues.TopBounding, croppingValues.RightBounding, croppingValues.BottomBounding);
            originalImage.ExtractSubset(result, rect);
            imageStorage.CroppedColorImage = result;
        }

        /// <summary>
        /// Produces HorizontalSteps×VerticalSteps tiles row by row, each 256 pixels square.
        /// Interior tiles step by 256 from the left and top bounds. The last column and last row
        /// are anchored to the right and bottom bounds instead, so they overlap their neighbours
        /// rather than passing the bounds. With left 220, right 980 and 3 steps, the columns span
        /// 220–476, 476–732 and 724–980.
        /// </summary>
        private static SKBitmap[] CropImagesForNn(SKBitmap originalImage, CroppingValues croppingValues) {
            var result = new List<SKBitmap>();
            for(var y = 0; y < croppingValues.VerticalSteps; y++) {
                for(var x = 0; x < croppingValues.HorizontalSteps; x++) {
                    var croppedRect = new SKRectI();
                    var bitmap = new SKBitmap();
                    // The step counts are doubles, so the last column and row are found by
                    // comparing x and y with steps−1 within FLOATING_POINT_VARIANCE.
                    if(System.Math.Abs(x - (croppingValues.HorizontalSteps - 1)) < GlobalConstants.FLOATING_POINT_VARIANCE && System.Math.Abs(y - (croppingValues.VerticalSteps - 1)) < GlobalConstants.FLOATING_POINT_VARIANCE) {
                        croppedRect = new SKRectI(croppingValues.RightBounding - GlobalConstants.DEFAULT_IMAGE_SIZE, croppingValues.BottomBounding - GlobalConstants.DEFAULT_IMAGE_SIZE,
                            croppingValues.RightBounding, croppingValues.BottomBounding);
                    }
                    else if(System.Math.Abs(x - (croppingValues.HorizontalSteps - 1)) < GlobalConstants.FLOATING_POINT_VARIANCE) {
                        croppedRect = new SKRectI(croppingValues.RightBounding - GlobalConstants.DEFAULT_IMAGE_SIZE, croppingValues.TopBounding + (GlobalConstants.DEFAULT_IMAGE_SIZE * y),
                            croppingValues.RightBounding, croppingValues.TopBounding + GlobalConstants.DEFAULT_IMAGE_SIZE * (y + 1));
                    }
                    else if(System.Math.Abs(y - (croppingValues.VerticalSteps - 1)) < GlobalConstants.FLOATING_POINT_VARIANCE) {
                        croppedRect = new SKRectI(croppingValues.LeftBounding + (GlobalConstants.DEFAULT_IMAGE_SIZE * x), croppingValues.BottomBounding - GlobalConstants.DEFAULT_IMAGE_SIZE,
                            croppingValues.LeftBounding + (GlobalConstants.DEFAULT_IMAGE_SIZE * (x + 1)), croppingValues.BottomBounding);
                    }
                    else {
                        croppedRect = new SKRectI(croppingValues.LeftBounding + (GlobalConstants.DEFAULT_IMAGE_SIZE * x), croppingValues.TopBounding + (GlobalConstants.DEFAULT_IMAGE_SIZE * y),
                            croppingValues.LeftBounding + GlobalConstants.DEFAULT_IMAGE_SIZE * (x + 1), croppingValues.TopBounding + GlobalConstants.DEFAULT_IMAGE_SIZE * (y + 1));
                    }
                    originalImage.ExtractSubset(bitmap, croppedRect);
                    result.Add(bitmap);
                }
            }
            return result.ToArray();
        }
    }
}
