using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Table
{
    /// <summary>
    /// Plain text table cell. The only notifying state is text, colour and font attributes.
    /// </summary>
    public class TableItemViewModel : ObservableObject, ITableItemViewModel
    {
        private string text = string.Empty;
        private Color textColor = Colors.FontPrimary;
        private FontAttributes fontAttributes;

        /// <summary>
        /// Text
        /// </summary>
        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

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
        /// Creates a new TableItemViewModel
        /// </summary>
        /// <param name="text">The text</param>
        /// <param name="fontAttributes">Font attributes</param>
        public TableItemViewModel(string text, FontAttributes fontAttributes = default)
        {
            Text = text;
            FontAttributes = fontAttributes;
        }
    }
}
