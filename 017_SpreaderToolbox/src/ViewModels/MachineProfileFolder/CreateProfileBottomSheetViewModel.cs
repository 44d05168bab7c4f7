/*
 * Shows a bottom sheet with two choices for adding a machine profile: build one by hand or enter
 * an existing machine number. Each choice is an async command that navigates to its page through
 * the base view model's NavigateTo. The sheet is not full size, and the user can close it by
 * swiping down or tapping outside it.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework.Extensions;
using static Selviria.IoM.UIFramework.Services.OverlayService;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Resx;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{

    public class CreateProfileBottomSheetViewModel : BaseViewModel, IBottomSheetViewModel
    {
        public bool UseSwipeDownToClose => true;
        public OverlayType OverlayType => OverlayType.BOTTOM_SHEET;
        public bool UseClickOutsideToClose => true;
        public string CreateManuallyText => AppResources.AddMachineProfileCreateManually;
        public string EnterExistingMachineNumberText => AppResources.AddMachineProfileEnterExisting;
        public ICommand CreateNewProfileCommand { get; }
        public ICommand EnterMachineNumberCommand{ get; }
        public bool FullSize => false;

        public CreateProfileBottomSheetViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IReportService reportService)
            : base(pageDialogService, navigationStackService, reportService)
        {
            // Both commands run a Task-returning method through AsyncCommand, so the navigation is
            // awaited instead of being started and left alone.
            CreateNewProfileCommand = new AsyncCommand(NavigateToCreateProfilePage);
            EnterMachineNumberCommand = new AsyncCommand(NavigateToEnterMachineNumberPage);
        }

        /// <summary>
        /// These page names are plain strings, so they must match the names under which the pages
        /// are registered for navigation.
        /// </summary>
        Task NavigateToCreateProfilePage() => NavigateTo("MachineProfileMachineTypePage");
        Task NavigateToEnterMachineNumberPage() => NavigateTo("EnterMachineNumberPage");
    }
}
