using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Table
{
    /// <summary>
    /// Header cell that shows either text or an icon glyph, never both. Text wins when both are
    /// set.
    /// </summary>
    public class TableHeaderViewModel : ObservableObject, ITableHeaderViewModel
    {
        private string text = string.Empty;
        private string iconSourceName = string.Empty;
        private Color textColor = Colors.FontPrimary;
        private FontAttributes fontAttributes;

        public string Text
        {
            get => text;
            set
            {
                // Both visibility flags depend on Text, so both are re-announced when it changes.
                if (SetProperty(ref text, value))
                {
                    OnPropertyChanged(nameof(IsTextVisible));
                    OnPropertyChanged(nameof(IsImageVisible));
                }
            }
        }

        /// <summary>
        /// The name of the icon which shoud be used
        /// </summary>
        public string IconSourceName
        {
            get => iconSourceName;
            set
            {
                if (SetProperty(ref iconSourceName, value))
                {
                    // ImageSource is computed from the glyph name, so listeners must be told to
                    // re-read it.
                    OnPropertyChanged(nameof(ImageSource));
                    OnPropertyChanged(nameof(IsImageVisible));
                }
            }
        }

        /// <summary>
        /// The Icon self
        /// </summary>
        public ImageSource ImageSource
        {
            // Builds a new FontImageSource on every read, using a 24-unit black glyph from the
            // UIFrameworkIcons font. Holding on to one instance will not pick up later name
            // changes.
            get => new FontImageSource()
            {
                Color = Color.Black,
                Glyph = IconSourceName,
                Size = 24,
                FontFamily = "UIFrameworkIcons"
            };
        }

        /// <summary>
        /// Indicates whether the text is visible or not
        /// </summary>
        public bool IsTextVisible => !string.IsNullOrWhiteSpace(Text);

        /// <summary>
        /// Indicates whether the image is visible or not
        /// </summary>
        public bool IsImageVisible => !IsTextVisible && !string.IsNullOrWhiteSpace(IconSourceName);

        /// <summary>
        /// Font attributes. Default attributes are <see cref="FontAttributes.None"/>
        /// </summary>
        public FontAttributes FontAttributes { get => fontAttributes; set => SetProperty(ref fontAttributes, value); }

        /// <summary>
        /// Font color. Default is <see cref="Colors.FontPrimary"/>
        /// </summary>
        public Color TextColor
        {
            get => textColor;
            set => SetProperty(ref textColor, value);
        }

        /// <summary>
        /// Creates a new TableHeaderViewModel
        /// </summary>
        public TableHeaderViewModel()
        {
        }
    }
}
