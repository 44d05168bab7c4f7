using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio
{
    /// <summary>
    /// Which side of the row the selection image sits on.
    /// </summary>
    public enum CheckboxOrRadioOrientation
    {
        LEADING,
        TRAILING
    }

    public interface ICheckboxAndRadioViewModel : ICellViewModel
    {
        string Title { get; }
        bool HasDivider { get; }
        bool IsSelected { get; set; }
        bool HasInnerMargin { get; set; }
        bool IsEnabled { get; set; }
        CheckboxOrRadioOrientation Orientation { get; }
        ImageSource LeadingImageSource { get; }
        ICommand LeadingImageCommand { get; set; }
        object LeadingImageCommandParameter { get; set; }
        ImageSource TrailingImageSource { get; }
        ICommand TrailingImageCommand { get; set; }
        object TrailingImageCommandParameter { get; set; }
        ICommand ToggledCommand { get; set; }
        object ToggledCommandParameter { get; set; }
    }

    public interface ICheckboxViewModel : ICheckboxAndRadioViewModel
    {
    }

    public interface IRadioViewModel : ICheckboxAndRadioViewModel
    {
        IRelayCommand<IRadioViewModel> ToggleChangedCommand { get; set; }
    }
}
