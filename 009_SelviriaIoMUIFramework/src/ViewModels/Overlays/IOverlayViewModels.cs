using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;

namespace Selviria.IoM.UIFramework.ViewModels.Overlays
{
    public interface IOverlayViewModel
    {
        OverlayService.OverlayType OverlayType { get; }
        bool UseClickOutsideToClose { get; }
    }

    public interface IBottomSheetViewModel : IOverlayViewModel
    {
        bool FullSize { get; }
        bool UseSwipeDownToClose { get; }
    }

    public interface IBottomSheetWithNavigationViewModel : IBottomSheetViewModel
    {
        INavigationBarViewModel NavigationBarViewModel { get; set; }
    }

    public interface IDialogViewModel : IOverlayViewModel
    {
    }
}
