/*
 * Runs the whole coverage check on one image through either of two pipelines and reports the
 * outcome without throwing. ProcessImage finds the mat by colour analysis in MatFinder, while
 * ProcessImageFullAi first asks a mat network for its corner points. Both then cut the mat into
 * 256-pixel tiles with ImageCropping, classify each tile and sum the per-tile counts through
 * ResultValueCalculator into Coverage. The shared ImageStorage receives the display crop and a
 * ClassifiedImages array sized to the tile grid. Any exception sets IsValid to false and puts the
 * message and stack trace into ErrorMessage.
 */
using System;
using SkiaSharp;
using ValteRel.ImageManipulation.Converter;
using ValteRel.ImageManipulation.PostCalculation;
using ValteRel.ImageManipulation.Recognition;
using ValteRel.Loader;
using ValteRel.Models;

namespace ValteRel.Runner {
    public class OnnxRunner : IOnnxRunner {
        public EasyCheckResult ProcessImage(ImagePayload imagePayload, ImageStorage imageStorage, bool showRawValue = false) {
            var result = new EasyCheckResult();
            try {
                // If Decode yields null, the next member access throws and the catch reports it.
                var originalImage = SKBitmap.Decode(imagePayload.RgbData);
                var croppedValues = new CroppingValues();
                var classifier = new Classifier.OnnxClassifier();
                // Tells MatFinder which byte offset holds the channel it subtracts from; any other
                // colour type takes the other branch.
                var isRgb = originalImage.ColorType == SKColorType.Rgba8888;
                // These coordinates are at 1/5 scale, which is what ExtractImagesForNn scales back
                // up.
                var mattCoordinates = MatFinder.GetMatPosition(originalImage.Bytes, originalImage.Width, originalImage.Height, isRgb);
                var bitmaps = originalImage.ExtractImagesForNn(mattCoordinates, imageStorage, croppedValues);
                var predictedPixel = 0;
                long calculatedValue = 0;
                // CropImagesForNn yields exactly HorizontalSteps×VerticalSteps tiles in row order,
                // so this array has one slot per tile, and index i in the loop names the same
                // tile.
                imageStorage.ClassifiedImages = new SKBitmap[(int)croppedValues.HorizontalSteps * (int)croppedValues.VerticalSteps];
                for(var i = 0; i < bitmaps.Length; i++) {
                    // Each tile yields its covered and uncovered pixel counts; both are summed so
                    // coverage is computed once over the whole mat, as covered over all pixels.
                    var (predPix, calcValue) = ResultValueCalculator.CalculateValuePrediction(new ClassificationResult(classifier.Classify(bitmaps[i].ToRgb()), bitmaps[i].Width, bitmaps[i].Height), croppedValues, imageStorage,i);
                    predictedPixel += predPix;
                    calculatedValue += calcValue;
                }
                result.Coverage = ResultValueCalculator.CalculatePartialAmount(calculatedValue + predictedPixel, predictedPixel, showRawValue);
                result.IsValid = true;
                // Bitmaps are released only after the loop, since every tile is read while
                // computing the counts.
                originalImage.Dispose();
                foreach(var bitmap in bitmaps) {
                    bitmap.Dispose();
                }
            }
            catch(Exception e) {
                result.IsValid = false;
                result.ErrorMessage = $"During EasyCheck processing occured an error : {e.Message}, with the following Stacktrace : {e.StackTrace}";
            }
            return result;
        }

        /// <summary>
        /// Here the mat network decides whether a mat is present. Its coordinates are already in
        /// image pixels, so the widening and clamping variant of tile extraction is used instead of
        /// the scaling one.
        /// </summary>
        public EasyCheckResult ProcessImageFullAi(ImagePayload imagePayload, ImageStorage imageStorage, bool showRawValue = false) {
            var result = new EasyCheckResult();
            try {
                var originalImage = SKBitmap.Decode(imagePayload.RgbData);
                var croppedValues = new CroppingValues();
                var classifier = new Classifier.OnnxClassifier();
                var classifierMat = new Classifier.OnnxMatClassifier();
                var matPrediction = classifierMat.Classify(originalImage.ToRgbFullHdImage(8));
                // A second-to-last value below 0.99 ends the run early with an error result and no
                // exception.
                if (matPrediction[matPrediction.Length - 2] < 0.99)
                {
                    result.IsValid = false;
                    result.ErrorMessage = "No Mat recognized";
                    return result;
                }
                // This throws when the last prediction value exceeds 0.99, and the catch turns
                // that into an error result.
                var mattCoordinates = MatFinder.GetMatPosition(matPrediction);
                var newCroppedImage = originalImage.CropAndRefill();
                // The mat coordinates are applied to the refilled image, so the original is
                // disposed once that image exists.
                originalImage.Dispose();
                var bitmaps = newCroppedImage.ExtractImagesForNnAi(mattCoordinates, imageStorage, croppedValues);
                var predictedPixel = 0;
                long calculatedValue = 0;
                // Sized from the clamped step counts that ExtractImagesForNnAi wrote into
                // croppedValues.
                imageStorage.ClassifiedImages = new SKBitmap[(int)croppedValues.HorizontalSteps * (int)croppedValues.VerticalSteps];
                for (var i = 0; i < bitmaps.Length; i++)
                {
                    var (predPix, calcValue) = ResultValueCalculator.CalculateValuePrediction(new ClassificationResult(classifier.Classify(bitmaps[i].ToRgb()), bitmaps[i].Width, bitmaps[i].Height), croppedValues, imageStorage, i);
                    predictedPixel += predPix;
                    calculatedValue += calcValue;
                }
                result.Coverage = ResultValueCalculator.CalculatePartialAmount(calculatedValue + predictedPixel, predictedPixel, showRawValue);
                result.IsValid = true;
                newCroppedImage.Dispose();
                foreach (var bitmap in bitmaps)
                {
                    bitmap.Dispose();
                }
            }
            catch (Exception e)
            {
                result.IsValid = false;
                result.ErrorMessage = $"During EasyCheck processing occured an error : {e.Message}, with the following Stacktrace : {e.StackTrace}";
            }
            return result;
        }
    }
}
