/*
 * Walks a row-by-row array of 256-pixel tiles covering a width×height area and returns a
 * same-length array. Tiles in the column and row selected below are cut down by how far the full
 * tile grid overhangs that area. Null entries and every other tile are passed through as the same
 * objects.
 */
using System;
using SkiaSharp;
using ValteRel.Models;

namespace ValteRel.ImageManipulation.PostCalculation {
    public static class PostImageCropper {
        public static SKBitmap[] CropPredictedImages(this SKBitmap[] bitmaps, int width, int height) {
            var newBitmaps = new SKBitmap[bitmaps.Length];
            var horizontalSteps = (byte)System.Math.Ceiling((double)width / GlobalConstants.DEFAULT_IMAGE_SIZE);
            var verticalSteps = (byte)System.Math.Ceiling((double)height / GlobalConstants.DEFAULT_IMAGE_SIZE);
            // The overhang is the full grid size minus the area: a width of 600 gives 3 steps and
            // 3×256−600 = 168 pixels.
            var cutOffHorizontal = (short)((GlobalConstants.DEFAULT_IMAGE_SIZE * horizontalSteps) - width);
            var cutOffVertical = (short)((GlobalConstants.DEFAULT_IMAGE_SIZE * verticalSteps) - height);

            byte iterator = 0;
            for(var v = 0; v < verticalSteps; v++) {
                for(var h = 0; h < horizontalSteps; h++) {
                    // A null tile keeps its slot so that the indices stay aligned with the grid.
                    if(bitmaps[iterator] == null) {
                        newBitmaps[iterator] = bitmaps[iterator];
                        iterator++;
                        continue;
                    }
                    // The trimmed column and row are those at index steps−2. Where both meet, the
                    // tile is cut in both directions, keeping its top-left corner. With 3 steps
                    // and a cutoff of 168, the tiles in column 1 become 256−168 = 88 pixels wide.
                    if(h == horizontalSteps - 2 && v == verticalSteps - 2) {
                        var bitmap = new SKBitmap();
                        var rect = new SKRectI(0, 0, GlobalConstants.DEFAULT_IMAGE_SIZE - cutOffHorizontal, GlobalConstants.DEFAULT_IMAGE_SIZE - cutOffVertical);
                        bitmaps[iterator].ExtractSubset(bitmap, rect);
                        newBitmaps[iterator] = bitmap;
                        
                    }
                    else if( h == horizontalSteps - 2) {
                        var bitmap = new SKBitmap();
                        var rect = new SKRectI(0, 0, GlobalConstants.DEFAULT_IMAGE_SIZE - cutOffHorizontal, GlobalConstants.DEFAULT_IMAGE_SIZE);
                        bitmaps[iterator].ExtractSubset(bitmap, rect);
                        newBitmaps[iterator] = bitmap;
                        
                    } 
                    else if(v == verticalSteps - 2) {
                        var bitmap = new SKBitmap();
                        var rect = new SKRectI(0, 0, GlobalConstants.DEFAULT_IMAGE_SIZE, GlobalConstants.DEFAULT_IMAGE_SIZE - cutOffVertical);
                        bitmaps[iterator].ExtractSubset(bitmap, rect);
                        newBitmaps[iterator] = bitmap;
                        
                    }
                    else {
                        newBitmaps[iterator] = bitmaps[iterator];
                    }
                    iterator++;
                }
            }
            
            
            
            return newBitmaps;
        }
    }
}
