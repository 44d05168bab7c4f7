/*
 * View model for a page that acts as the delegate of a BLE connection-establishment flow. It
 * reports every connection check as successful without inspecting anything and leaves the page
 * once the flow says a connection exists. It shows an alert when the flow asks the user to
 * activate coupling. The header's back arrow and the completion callback both end in the inherited
 * NavigateBack.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment;
using static Selviria.IoM.UIFramework.Services.OverlayService;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using Nito.AsyncEx;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Resx;
using Xamarin.Forms;
using Selviria.IoM.UIFramework;

namespace SpreaderToolbox.ViewModels.BluetoothFolder
{
    public sealed class BluetoothEstablishConnectionPageViewModel : BaseViewModel, IConnectionEstablishmentDelegate
    {
        public ICommand LeftImageCommand { get; }
        public ImageSource LeftImageSource => Selviria.IoM.UIFramework.Extensions.IconFontExtensions.ToIconFont(Selviria.IoM.UIFramework.Icons.ARROW_LEFT, "UIFrameworkIcons", null, 24);


        public string PageTitle { get; set; }

        public BluetoothEstablishConnectionPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IReportService reportService)
            : base(pageDialogService, navigationStackService, reportService)
        {
            LeftImageCommand = new AsyncRelayCommand(NavigateBack);

            PageTitle = AppResources.BleEstablishConnection;
        }

        public Task<ConnectionCheckResult> CheckConnection()
        {
            // The result is completed immediately, so no extra condition of this page can hold
            // back a connection.
            return Task.FromResult(ConnectionCheckResult.Success());
        }

        public void NotifyConnectionEstablished()
        {
            // The callback is void, so the navigation task is not awaited and this method returns
            // before the page has left.
            NavigateBack().Ignore();
        }

        public void DisplayUserInformation(DisplayableUserInformation information)
        {
            // Only ACTIVATE_COUPLING produces an alert; any other value falls through the switch
            // and is silently ignored.
            switch (information)
            {
                case DisplayableUserInformation.ACTIVATE_COUPLING:
                    // The alert task is not awaited, so the flow continues while the dialog is
                    // still open.
                    pageDialogService.DisplayAlertAsync(AppResources.BleCouplingHowtoActivateTitle, AppResources.BleCouplingHowtoActivateCoupling, AppResources.DisplayAlertOk);
                    break;
            }
        }
    }
}
