/*
 * Holds one cropped color bitmap and an array of classified bitmaps, and raises PropertyChanged
 * when either is replaced or an array slot is filled.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SkiaSharp;

namespace ValteRel.Models
{
    public class ImageStorage : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private SKBitmap croppedColorImage;
        private SKBitmap[] classifiedImages;

        public SKBitmap CroppedColorImage
        {
            get
            {
                return croppedColorImage;
            }
            set
            {
                croppedColorImage = value;
                OnPropertyChanged(nameof(CroppedColorImage));
            }
        }

        public SKBitmap[] ClassifiedImages
        {
            get
            {
                return classifiedImages;
            }
            set
            {
                classifiedImages = value;
                OnPropertyChanged(nameof(ClassifiedImages));
            }
        }

        public void AddClassifiedImageToArray(SKBitmap bitmap, int index)
        {
            // The array must first be assigned through ClassifiedImages, because this method only
            // fills existing slots and an out-of-range index throws.
            if (ClassifiedImages is null)
                throw new NullReferenceException("ClassifiedImages is not initialized");

            classifiedImages[index] = bitmap;
            // Writing an element bypasses the setter, so the change is announced here for the
            // whole array, not for the index.
            OnPropertyChanged(nameof(ClassifiedImages));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
