using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Section
{
    /// <summary>
    /// What a section item shows at its trailing end.
    /// </summary>
    public enum SectionCellTrailingType
    {
        IMAGE,
        SWITCH
    }

    public interface ISectionHeaderCellViewModel : ICellViewModel
    {
        string Title { get; set; }
        bool HasTopSpacing { get; set; }
        bool HasBottomSpacing { get; set; }
        bool HasDivider { get; set; }
        ImageSource TrailingImageSource { get; set; }
        string TrailingText { get; set; }
        bool IsEnabled { get; set; }
        ICommand TrailingCommand { get; set; }
    }

    public interface ISectionItemCellViewModel : ICellViewModel
    {
        string Title { get; set; }
        string SubTitle { get; set; }
        SectionCellTrailingType CellType { get; set; }
        ImageSource LeadingImageSource { get; set; }
        ImageSource TrailingImageSource { get; set; }
        bool IsSwitchedOn { get; set; }
        bool IsEnabled { get; set; }
        ICommand TapCommand { get; set; }
        object TapCommandParameter { get; set; }
        ICommand SwitchCommand { get; set; }
        object SwitchCommandParameter { get; set; }
    }
}
