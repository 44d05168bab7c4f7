/*
 * Holds the bindable state of a section item cell: title, subtitle, leading and trailing images, a
 * trailing type, a switch state and an enabled flag, each raising PropertyChanged on a real
 * change. The tap and switch commands and their parameters are plain properties without
 * notification, so they should be set before a view binds to them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Section
{
    public class SectionItemCellViewModel : ObservableObject, ISectionItemCellViewModel
    {
        private string title = string.Empty;
        private string subTitle = string.Empty;
        /// <summary>
        /// Holds the enum's default value until CellType is set.
        /// </summary>
        private SectionCellTrailingType cellType;
        private ImageSource leadingImageSource;
        private ImageSource trailingImageSource;
        /// <summary>
        /// The switch starts off, while the cell starts enabled.
        /// </summary>
        private bool isSwitchedOn;
        private bool isEnabled = true;

        /// <inheritdoc/>
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <inheritdoc/>
        public string SubTitle
        {
            get => subTitle;
            set => SetProperty(ref subTitle, value);
        }

        /// <inheritdoc/>
        public SectionCellTrailingType CellType
        {
            get => cellType;
            set => SetProperty(ref cellType, value);
        }

        /// <inheritdoc/>
        public ImageSource LeadingImageSource
        {
            get => leadingImageSource;
            set => SetProperty(ref leadingImageSource, value);
        }

        /// <inheritdoc/>
        public ImageSource TrailingImageSource
        {
            get => trailingImageSource;
            set => SetProperty(ref trailingImageSource, value);
        }

        /// <inheritdoc/>
        public bool IsSwitchedOn
        {
            // Setting the same switch value again raises no notification, since SetProperty
            // ignores equal values.
            get => isSwitchedOn;
            set => SetProperty(ref isSwitchedOn, value);
        }

        /// <inheritdoc/>
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        /// <inheritdoc/>
        public ICommand TapCommand { get; set; }

        /// <inheritdoc/>
        public object TapCommandParameter { get; set; }

        /// <inheritdoc/>
        public ICommand SwitchCommand { get; set; }

        /// <inheritdoc/>
        public object SwitchCommandParameter { get; set; }

        /// <summary>
        /// Creates a new SectionItemCellViewModel
        /// </summary>
        /// <param name="title">The title text</param>
        /// <param name="trailingImageSource">The trailing image</param>
        public SectionItemCellViewModel(string title, ImageSource trailingImageSource = null)
        {
            // Title and trailing image go through the notifying setters; the subtitle stays empty
            // and the leading image null until set.
            Title = title;
            TrailingImageSource = trailingImageSource;
        }
    }
}
