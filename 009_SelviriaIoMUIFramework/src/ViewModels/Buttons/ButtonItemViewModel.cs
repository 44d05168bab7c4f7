/*
 * Holds bindable state for one button entry: text, icon, loading and enabled flags, icon layout, a
 * click command, and a fixed style read by ButtonStyleTemplateSelectorSelector. Mutable properties
 * raise change notifications through SetProperty, while ButtonStyle and OnClickedCommand are fixed
 * at construction.
 */
using Selviria.IoM.UIFramework.Enums;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Buttons
{
    public class ButtonItemViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject, IUiComponent
    {
        private string text;
        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }

        private ImageSource icon;
        public ImageSource Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        private Button.ButtonContentLayout contentLayout;
        public Button.ButtonContentLayout ContentLayout
        {
            get { return contentLayout; }
            set { SetProperty(ref contentLayout, value); }
        }

        public ButtonStyle ButtonStyle { get; }

        public ICommand OnClickedCommand { get; }

        /// <summary>
        /// The constructor assigns backing fields directly, so no PropertyChanged fires for the
        /// initial values, and IsLoading always starts false.
        /// </summary>
        public ButtonItemViewModel(string text, ImageSource icon = null, bool isEnabled = true,
            Button.ButtonContentLayout contentLayout = null, ICommand command = null, ButtonStyle buttonStyle = ButtonStyle.PRIMARY)
        {
            this.text = text;
            this.icon = icon;
            this.isLoading = false;
            this.isEnabled = isEnabled;
            // Without a layout, the icon sits to the left of the text with 10 units of spacing.
            this.contentLayout = contentLayout ?? new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 10);
            // Without a command, each click flips IsLoading: false becomes true on the first tap
            // and goes back to false on the second.
            this.OnClickedCommand = command ?? new Command(() => { this.IsLoading = !this.IsLoading; }) ;
            this.ButtonStyle = buttonStyle;
        }
    }
}
