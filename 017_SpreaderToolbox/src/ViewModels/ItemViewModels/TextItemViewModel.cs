/*
 * Base row view model with a text, an optional left icon and right icon, each with its own
 * visibility flag, plus a flag for the whole row. Every property goes through Prism's SetProperty,
 * so bound views are notified only when a value actually changes.
 */
using Prism.Mvvm;
using Xamarin.Forms;


namespace SpreaderToolbox.ViewModels.ItemViewModels
{
    public class TextItemViewModel : BindableBase
    {
        private string text;
        private ImageSource leftIconSource;
        private bool isLeftIconVisible;
        private ImageSource rightIconSource;
        private bool isRightIconVisible;
        /// <summary>
        /// Rows are visible by default, while both icons start hidden, because their flags default
        /// to false.
        /// </summary>
        private bool isVisible = true;

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        public ImageSource LeftIconSource
        {
            get => leftIconSource;
            set => SetProperty(ref leftIconSource, value);
        }

        public bool IsLeftIconVisible
        {
            get => isLeftIconVisible;
            set => SetProperty(ref isLeftIconVisible, value);
        }

        public ImageSource RightIconSource
        {
            get => rightIconSource;
            set => SetProperty(ref rightIconSource, value);
        }

        public bool IsRightIconVisible
        {
            get => isRightIconVisible;
            set => SetProperty(ref isRightIconVisible, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }
    }
}
