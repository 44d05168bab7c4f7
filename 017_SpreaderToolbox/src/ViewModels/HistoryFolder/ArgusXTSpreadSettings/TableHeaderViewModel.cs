/*
 * A table header cell that shows either text or an image, depending on which constructor is used.
 * Only the matching visibility flag is set; the other stays false, and the unused content property
 * keeps its default.
 */
using System;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.HistoryFolder.ArgusXTSpreadSettings
{
    public class TableHeaderViewModel : ITableHeaderViewModel, IItemViewModel
    {
        public FontAttributes FontAttributes { get; }

        public Color TextColor { get; }

        public ImageSource ImageSource { get; }

        public bool IsTextVisible { get; }
        public bool IsImageVisible { get; }

        public string Text { get; } = string.Empty;

        public string IconSourceName { get; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public TableHeaderViewModel(string text, FontAttributes fontAttributes = FontAttributes.None, Color? textColor = null)
        {
            Text = text;
            IsTextVisible = true;
            FontAttributes = fontAttributes;
            // Without an explicit color the text uses the secondary font color. The table's time
            // header passes the primary color.
            TextColor = textColor ?? Colors.FontSecondary;
        }

        public TableHeaderViewModel(ImageSource imageSource)
        {
            // An image header must have an image; passing null throws ArgumentNullException.
            ImageSource = imageSource ?? throw new ArgumentNullException(nameof(imageSource));
            IsImageVisible = true;
        }
    }
}
