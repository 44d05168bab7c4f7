/*
 * Backs a popup menu for the current machine profile with an Edit entry and a Delete entry. Edit
 * navigates to the edit page. Delete asks for confirmation; if the user confirms, it deletes the
 * profile held by the state machine, clears that state, and navigates back. If the user cancels,
 * it only closes the popup.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class ProfileMenuPopupPageViewModel : BaseViewModel
    {
        private IMachineProfileRepository _machineProfileRepository;
        private readonly IMachineProfileService _machineProfileService;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;
      
        public ICommand EditAndCloseCommand { get; set; }
        public ICommand DeleteAndCloseCommand { get; set; }
        public ImageSource EditImageSource => NamedResource.ButtonIcon("icon_edit");
        public ImageSource DeleteImageSource => NamedResource.Icon("ic_system_delete");
        public string Edit => AppResources.Edit;
        public string Delete => AppResources.Delete;

        public ProfileMenuPopupPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository,
            IReportService reportService,
            IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine
                ) : base(pageDialogService, navigationStackService, reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // Both commands wrap async methods; the Command itself does not await them, so it
            // returns before the navigation finishes.
            EditAndCloseCommand = new Command(async () => await EditAndClose());
            DeleteAndCloseCommand = new Command(async () => await DeleteAndClose());
        }

        private async Task EditAndClose()
        {
            await NavigateTo("EditMachineProfilePage");
        }

        private async Task DeleteAndClose()
        {
            // DisplayAlertAsync returns true for the Yes button and false for Cancel.
            var result = await pageDialogService.DisplayAlertAsync(
                AppResources.DeleteMachineProfileTitle, 
                AppResources.DeleteMachineProfileText, 
                AppResources.DisplayAlertYes,
                AppResources.Cancel);
            
            if (result)
            {
                // The profile is read from the state machine before Clear is called; clearing
                // first would leave no profile to delete.
                await _machineProfileRepository.DeleteMachineProfile(_currentMachineProfileStateMachine.GetCurrentProfile());
                _currentMachineProfileStateMachine.Clear();
                await NavigateBack();
            }
            else
            {
                //Close the dialog if profile was not deleted
                await navigationStackService.GoBack();
            }
        }
    }
}
