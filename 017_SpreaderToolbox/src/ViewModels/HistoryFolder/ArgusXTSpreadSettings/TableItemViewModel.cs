/*
 * A table cell holding text, font attributes and a text color that defaults to the secondary font
 * color. Every value is set only in the constructor.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.HistoryFolder.ArgusXTSpreadSettings
{
    public class TableItemViewModel : ITableItemViewModel, IItemViewModel
    {
        public TableItemViewModel(string text, FontAttributes fontAttributes = FontAttributes.None, Color? textColor = null)
        {
            Text = text;
            FontAttributes = fontAttributes;
            TextColor = textColor ?? Colors.FontSecondary;
        }

        public string Text { get; }

        public FontAttributes FontAttributes { get; }

        public Color TextColor { get; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
