using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// A step step progress info.
    /// </summary>
    internal sealed class StepViewModel : ObservableObject
    {
        /// <summary>
        /// Backing field for <see cref="Message"/>
        /// </summary>
        private string message = string.Empty;

        /// <summary>
        /// The message to display to user about a step state progress.
        /// </summary>
        public string Message
        {
            // SetProperty raises PropertyChanged only when the new text differs, so remapping a
            // step with an unchanged message does not refresh its cell.
            get => message;
            set => SetProperty(ref message, value);
        }

        /// <summary>
        /// Backing field for <see cref="IsBusy"/>
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// <c>true</c> when the related <see cref="IStep"/> is <see cref="StepState.Active"/>
        /// and requires some time to finish. Otherwise <c>false</c>.
        /// </summary>
        public bool IsBusy
        {
            // The mapper sets this only while the step is Active and has no icon, so the progress
            // ring and the state icon are never shown together.
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// Backing field for <see cref="IconSource"/>
        /// </summary>
        private ImageSource? iconSource;

        /// <summary>
        /// The icon to display beside the <see cref="Message"/>
        /// </summary>
        public ImageSource? IconSource
        {
            // Null while a step is Active without a confirm-style icon; the view shows the busy
            // indicator in its place.
            get => iconSource;
            set => SetProperty(ref iconSource, value);
        }

        /// <summary>
        /// Backing for for <see cref="ImageSource"/>
        /// </summary>
        private ImageSource? imageSource;

        /// <summary>
        /// The image to display beside the <see cref="Message"/>.
        /// </summary>
        public ImageSource? ImageSource
        {
            get => imageSource;
            set => SetProperty(ref imageSource, value);
        }

        /// <summary>
        /// Backing field for <see cref="ButtonCommand"/>
        /// </summary>
        private ICommand? buttonCommand;

        /// <summary>
        /// The command to execute when the related step's <see cref="IStepUserInteractable"/> button is pressed.
        /// <c>null</c> when nothing is to be executed by the related step.
        /// </summary>
        public ICommand? ButtonCommand
        {
            // Replaced with a new Command on every remap of an interactable step, so bindings see
            // a change even when the action stays the same.
            get => buttonCommand;
            set => SetProperty(ref buttonCommand, value);
        }

        /// <summary>
        /// Backing field for <see cref="ButtonText"/>
        /// </summary>
        private string buttonText = string.Empty;

        /// <summary>
        /// The text to display on the step related button if the step is <see cref="IStepUserInteractable"/>.
        /// Empty when step is not <see cref="IStepUserInteractable"/>
        /// </summary>
        public string ButtonText
        {
            // Set on every remap, including to empty, so a button label from an earlier state does
            // not linger.
            get => buttonText;
            set => SetProperty(ref buttonText, value);
        }
    }
}
