/*
 * Holds the bindable state of a navigation bar: a title plus optional leading and trailing image,
 * text and command, where each text and image raises PropertyChanged when it changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.NavigationBar
{
    public class NavigationBarViewModel : ObservableObject, INavigationBarViewModel
    {
        private string title = string.Empty;
        private ImageSource leadingImageSource;
        private string leadingText;
        private ImageSource trailingImageSource;
        private string trailingText;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public ImageSource LeadingImageSource
        {
            get => leadingImageSource;
            set => SetProperty(ref leadingImageSource, value);
        }

        public string LeadingText
        {
            get => leadingText;
            set => SetProperty(ref leadingText, value);
        }

        public ImageSource TrailingImageSource
        {
            get => trailingImageSource;
            set => SetProperty(ref trailingImageSource, value);
        }

        public string TrailingText
        {
            get => trailingText;
            set => SetProperty(ref trailingText, value);
        }

        /// <summary>
        /// The commands and their parameters raise no PropertyChanged, so they should be assigned
        /// before a view binds to them.
        /// </summary>
        public ICommand LeadingCommand { get; set; }
        public object LeadingCommandParameter { get; set; }
        public ICommand TrailingCommand { get; set; }
        public object TrailingCommandParameter { get; set; }

        /// <summary>
        /// The title is the only required value; the leading and trailing parts start as null.
        /// </summary>
        public NavigationBarViewModel(string title)
        {
            Title = title;
        }
    }
}
