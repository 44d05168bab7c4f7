/*
 * Holds the bindable state of a section header cell: a title, an optional trailing image, text and
 * command, spacing and divider flags, and an enabled flag. Each of these properties except the
 * title and the command raises PropertyChanged through SetProperty on a real change; the title is
 * changed from outside only through the interface, which adds the notification its private setter
 * lacks.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Section
{
    public class SectionHeaderCellViewModel : ObservableObject, ISectionHeaderCellViewModel
    {
        /// <summary>
        /// A header has top spacing and is enabled unless told otherwise; bottom spacing and the
        /// divider start off.
        /// </summary>
        private bool hasTopSpacing = true;
        private bool hasBottomSpacing;
        private bool isDividerVisible;
        private ImageSource trailingImageSource;
        private bool isEnabled = true;
        private string trailingText = string.Empty;

        /// <summary>
        /// The explicit interface setter is the only outside way to change Title; it skips equal
        /// values and then raises PropertyChanged for Title itself, because the auto-property
        /// setter does not.
        /// </summary>
        string ISectionHeaderCellViewModel.Title
        {
            get { return Title; }
            set
            {
                if (Title == value)
                {
                    return;
                }

                Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <inheritdoc/>
        public bool HasTopSpacing
        {
            get => hasTopSpacing;
            set => SetProperty(ref hasTopSpacing, value);
        }

        /// <inheritdoc/>
        public bool HasBottomSpacing
        {
            get => hasBottomSpacing;
            set => SetProperty(ref hasBottomSpacing, value);
        }

        /// <inheritdoc/>
        public bool HasDivider
        {
            // HasDivider is stored in isDividerVisible.
            get => isDividerVisible;
            set => SetProperty(ref isDividerVisible, value);
        }

        /// <inheritdoc/>
        public ImageSource TrailingImageSource
        {
            get => trailingImageSource;
            set => SetProperty(ref trailingImageSource, value);
        }

        /// <inheritdoc/>
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        /// <inheritdoc/>
        public string TrailingText
        {
            get => trailingText;
            set => SetProperty(ref trailingText, value);
        }

        /// <inheritdoc/>
        public string Title { get; private set; } = string.Empty;

        /// <inheritdoc/>
        public ICommand TrailingCommand { get; set; }

        /// <summary>
        /// Creates a new SectionHeaderCellViewModel
        /// </summary>
        /// <param name="title">The title text</param>
        /// <param name="trailingImageSource">The trailing image</param>
        public SectionHeaderCellViewModel(string title, ImageSource trailingImageSource = null)
        {
            // The constructor writes the auto-property directly, so no notification is raised for
            // the initial title.
            Title = title;
            TrailingImageSource = trailingImageSource;
        }
    }
}
