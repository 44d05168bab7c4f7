/*
 * Serial-number entry page: serialNumber holds the entry's text, the find command jumps to the
 * home page and the cancel command goes one page back.
 */
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class SerialNumberPageViewModel : BaseViewModel
    {
        public string PageTitle => "Seriennummer";
        public string serialNumber { get; set; }
        public Command cancelCommand { get; set; }
        public Command findNumberCommand { get; set; }

        public SerialNumberPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, INavigationStackService navigationStackService) 
            : base(navigationService, pageDialogService, navigationStackService)
        {
            cancelCommand = new Command(Cancel);
            findNumberCommand = new Command(FindMachine);
        }

        private async void FindMachine()
        {
            // The leading slash makes Prism navigate absolutely, replacing the whole navigation
            // stack with the master-detail home page instead of pushing onto it.
            NavigateTo("/CustomMasterDetailPage/NavigationPage/HomePage");
        }

        private async void Cancel()
        {
            NavigateBack();
        }
    }
}
