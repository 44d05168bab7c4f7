using System.ComponentModel;
using System.Windows.Input;

namespace Selviria.IoM.UIFramework.ViewModels.Buttons
{
    public interface IButtonViewModel : INotifyPropertyChanged
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        bool IsLoading { get; set; }
        ICommand ClickCommand { get; set; }
        object ClickCommandParameter { get; set; }
    }

    /// <summary>
    /// How a dialog lays out its buttons: stacked, or side by side (at most two).
    /// </summary>
    public enum ButtonOrientationStyle
    {
        VERTICAL,
        HORIZONTAL
    }
}
