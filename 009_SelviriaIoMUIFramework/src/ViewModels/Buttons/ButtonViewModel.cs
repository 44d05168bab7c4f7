/*
 * Minimal observable button state in which Text, IsEnabled and IsLoading raise change
 * notifications, while ClickCommand and its parameter are plain settable properties that raise
 * none.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Input;

namespace Selviria.IoM.UIFramework.ViewModels.Buttons
{
    public class ButtonViewModel : ObservableObject, IButtonViewModel
    {
        private string text = string.Empty;
        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }

        /// <summary>
        /// Defaults to enabled; the constructor only sets Text, and ClickCommand stays null until a
        /// caller assigns it.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        public ICommand ClickCommand { get; set; }
        public object ClickCommandParameter { get; set; }

        public ButtonViewModel(string text)
        {
            Text = text;
        }
    }
}
