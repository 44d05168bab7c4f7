/*
 * Carries the immutable configuration of a dialog overlay: title, message, image, up to three
 * buttons with their overlay commands and parameters, text alignment, button layout and closing
 * behaviour. Every value is set once in the constructor, where all arguments are optional, and the
 * overlay type is fixed to dialog.
 */
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Overlays
{
    public class DefaultDialogViewModel : IDialogViewModel
    {
        public ImageSource ImageSource { get; }
        public string Title { get; }
        public string Message { get; }
        public string PrimaryButtonText { get; }
        public string SecondaryButtonText { get; }
        public string TertiaryButtonText { get; }
        public TextAlignment TitleAlignment { get; }
        public TextAlignment MessageAlignment { get; }
        public ButtonOrientationStyle ButtonOrientationStyle { get; }
        public OverlayService.OverlayType OverlayType => OverlayService.OverlayType.DIALOG;
        public bool UseClickOutsideToClose { get; }
        /// <summary>
        /// One flag per button, so for example the primary command can keep the dialog open while
        /// the other buttons close it.
        /// </summary>
        public bool CloseAfterPrimaryCommand { get; }
        public bool CloseAfterSecondaryCommand { get; }
        public bool CloseAfterTertiaryCommand { get; }
        public IOverlayCommand PrimaryButtonCommand { get; }
        public IOverlayCommand SecondaryButtonCommand { get; }
        public IOverlayCommand TertiaryButtonCommand { get; }
        public object PrimaryButtonCommandParameter { get; }
        public object SecondaryButtonCommandParameter { get; }
        public object TertiaryButtonCommandParameter { get; }

        /// <summary>
        /// Named arguments pick out the wanted parts; by default the dialog closes on an outside
        /// tap and after any button command, stacks its buttons vertically and aligns title and
        /// message to the start. Each button's text, command and parameter are stored as given,
        /// null included.
        /// </summary>
        public DefaultDialogViewModel(
            string title = null,
            string message = null,
            ImageSource imageSource = null,
            string primaryButtonText = null,
            IOverlayCommand primaryButtonCommand = null,
            object primaryButtonCommandParameter = null,
            string secondaryButtonText = null,
            IOverlayCommand secondaryButtonCommand = null,
            object secondaryButtonCommandParameter = null,
            string tertiaryButtonText = null,
            IOverlayCommand tertiaryButtonCommand = null,
            object tertiaryButtonCommandParameter = null,
            bool useClickOutsideToClose = true,
            bool closeAfterPrimaryCommand = true,
            bool closeAfterSecondaryCommand = true,
            bool closeAfterTertiaryCommand = true,
            ButtonOrientationStyle buttonOrientationStyle = ButtonOrientationStyle.VERTICAL,
            TextAlignment titleAlignment = TextAlignment.Start,
            TextAlignment messageAlignment = TextAlignment.Start
            )
        {
            Title = title;
            Message = message;
            ImageSource = imageSource;
            UseClickOutsideToClose = useClickOutsideToClose;
            ButtonOrientationStyle = buttonOrientationStyle;

            PrimaryButtonText = primaryButtonText;
            PrimaryButtonCommand = primaryButtonCommand;
            PrimaryButtonCommandParameter = primaryButtonCommandParameter;

            SecondaryButtonText = secondaryButtonText;
            SecondaryButtonCommand = secondaryButtonCommand;
            SecondaryButtonCommandParameter = secondaryButtonCommandParameter;

            TertiaryButtonText = tertiaryButtonText;
            TertiaryButtonCommand = tertiaryButtonCommand;
            TertiaryButtonCommandParameter = tertiaryButtonCommandParameter;

            TitleAlignment = titleAlignment;
            MessageAlignment = messageAlignment;

            CloseAfterPrimaryCommand = closeAfterPrimaryCommand;
            CloseAfterSecondaryCommand = closeAfterSecondaryCommand;
            CloseAfterTertiaryCommand = closeAfterTertiaryCommand;
        }

        /// <summary>
        /// Shortcut for a dialog with only a title and a message: no image, no button texts or
        /// commands, and every other option at its constructor default.
        /// </summary>
        public static DefaultDialogViewModel TextOnlyDialog(string title, string message)
        {
            return new DefaultDialogViewModel(title, message);
        }
    }
}
