/*
 * Describes how a bottom sheet overlay is presented, with its type fixed to bottom sheet and its
 * options fixed at construction; by default it is not full size and closes on both swipe-down and
 * outside tap.
 */
using Selviria.IoM.UIFramework.Services;

namespace Selviria.IoM.UIFramework.ViewModels.Overlays
{
    public class BottomSheetViewModel : IBottomSheetViewModel
    {
        public bool FullSize { get; }
        public OverlayService.OverlayType OverlayType => OverlayService.OverlayType.BOTTOM_SHEET;
        public bool UseSwipeDownToClose { get; }
        public bool UseClickOutsideToClose { get; }

        public BottomSheetViewModel(bool fullSize = default, bool useSwipeDownToClose = true, bool useClickOutsideToClose = true)
        {
            FullSize = fullSize;
            UseSwipeDownToClose = useSwipeDownToClose;
            UseClickOutsideToClose = useClickOutsideToClose;
        }

    }
}
