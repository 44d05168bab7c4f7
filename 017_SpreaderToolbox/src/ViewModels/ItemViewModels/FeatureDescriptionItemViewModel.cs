/*
 * Holds a fixed title and image for a feature description tile, plus a command that callers can
 * assign.
 */
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.ItemViewModels
{
    public class FeatureDescriptionItemViewModel : ObservableObject
    {
        /// <summary>
        /// Title and ImageSource are set only in the constructor and raise no change notifications.
        /// </summary>
        public string Title { get; }

        public ImageSource ImageSource { get; }

        public ICommand ClickCommand { get; set; }

        public FeatureDescriptionItemViewModel(string title, ImageSource imageSource)
        {
               Title = title;
            ImageSource = imageSource;
        }
    }
}
