/*
 * This grid cell item pairs text with an image. Changing either one raises a change notification
 * so bound views refresh. The font attributes and text colour are fixed and never notify.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels
{
    public sealed class CellSpecGridItemViewModel : BindableObject, IItemViewModel
    {
        private string text;

        private ImageSource imageSource;

        public string Text
        {
            get => text;
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public ImageSource ImageSource
        {
            get => imageSource;
            set
            {
                imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        public FontAttributes FontAttributes => FontAttributes.None;

        public Color TextColor => Colors.FontPrimary;

        public CellSpecGridItemViewModel(string text, ImageSource imageSource)
        {
            // Writes the backing fields directly, so construction raises no change notifications.
            this.text = text;
            this.imageSource = imageSource;
        }

    }
}
