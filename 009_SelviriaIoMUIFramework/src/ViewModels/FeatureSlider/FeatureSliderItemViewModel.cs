/*
 * Holds the fixed content of one slider page (title, image, optional size and bullet
 * descriptions), plus a button whose title, command and visibility can change later with
 * notifications. Notifications here come from the Xamarin Community Toolkit ObservableObject, not
 * the MVVM Toolkit one used by the other view models.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.FeatureSlider
{
    public sealed class FeatureSliderItemViewModel : ObservableObject, IFeatureSliderItemViewModel
    {
        public string Title { get; }
        public IReadOnlyList<BulletinViewModel> Descriptions { get; }
        public ImageSource ImageSource { get; }
        public Size? ImageSize { get; }

        private string buttonTitle;
        public string ButtonTitle
        {
            get { return buttonTitle; }
            set { SetProperty(ref buttonTitle, value); }
        }

        private ICommand buttonCommand;
        public ICommand ButtonCommand
        {
            get { return buttonCommand; }
            set { SetProperty(ref buttonCommand, value); }
        }

        /// <summary>
        /// Starts false, so the button stays hidden until a caller sets this property.
        /// </summary>
        private bool isButtonVisible;
        public bool IsButtonVisible
        {
            get { return isButtonVisible; }
            set { SetProperty(ref isButtonVisible, value); }
        }

        /// <summary>
        /// Shared constructor for the common fields; each public constructor chains here and then
        /// fills Descriptions.
        /// </summary>
        private FeatureSliderItemViewModel(string title, ImageSource imageSource, Size? imageSize = null)
        {
            ImageSource = imageSource;
            Title = title;
            ImageSize = imageSize;
        }

        public FeatureSliderItemViewModel(string title, ImageSource imageSource, string description,
            Size? imageSize = null)
            : this(title, imageSource, imageSize)
        {
            // A single description becomes a one-element list, so views bind to a list in either
            // case.
            Descriptions = new[] { new BulletinViewModel(description) };

        }

        public FeatureSliderItemViewModel(string title, ImageSource imageSource,
            IEnumerable<BulletinViewModel> descriptionList, Size? imageSize = null) : this(title, imageSource, imageSize)
            => Descriptions = descriptionList.ToList();
    }
}
