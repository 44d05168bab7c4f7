/*
 * Drives the QR scanner page through two flags and a bottom-sheet overlay. The constructor starts
 * in scanning mode and builds a navigation bar whose back arrow jumps to the home page. When the
 * scanner reports a result through ResultCommand, scanning stops, analysing starts, and the result
 * is stored in the QR service. A bottom sheet is then shown with that service and
 * BottomSheetCloseAction. The sheet later calls that action with a mode that either resumes
 * scanning or leaves for one of two material pages.
 */
using System;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Prism.Navigation;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.QR.Services;
using SpreaderToolbox.QR.ViewModels.BottomSheets;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using ZXing;

namespace SpreaderToolbox.QR.ViewModels.Pages
{
    public class ScannerPageViewModel : ObservableObject
    {
        private readonly INavigationService _navigationService;

        private readonly IQrService _qrService;

        private readonly INavigationStackService _navigationStackService;

        private readonly IOverlayService _overlayService;

        private INavigationBarViewModel _navigationBarViewModel;
        private bool _isScanning;
        private bool _isAnalyzing;

        public ScannerPageViewModel(
            INavigationService navigationService,
            IQrService qrService,
            INavigationStackService navigationStackService,
            IOverlayService overlayService)
        {
            _navigationService = navigationService;
            _qrService = qrService;
            _navigationStackService = navigationStackService;
            _overlayService = overlayService;
            // Starts with the camera scanning and no analysis in progress; ResultCommand and
            // BottomSheetCloseAction always flip the two flags together.
            IsAnalyzing = false;
            IsScanning = true;
            NavigationBarViewModel = new NavigationBarViewModel(Resx.AppResources.QrBottomSheetTitle)
            {
                LeadingImageSource = new FontImageSource()
                {
                    Glyph = Icons.ARROW_LEFT,
                    Color = Colors.Primary,
                    FontFamily = "UIFrameworkIcons",
                    Size = 24,
                },
                LeadingCommand = new Command(async () =>
                {
                    // The leading slash makes this an absolute Prism navigation, which rebuilds
                    // the stack rather than pushing onto it.
                    _navigationService.NavigateAsync("/CustomMasterDetailPage/NavigationPage/HomePage");
                }),
            };
        }

        public bool IsScanning
        {
            get
            {
                return _isScanning;
            }
            set
            {
                // SetProperty stores the value and raises a change notification only when it
                // differs from the current one.
                SetProperty(ref _isScanning, value);
            }
        }

        public bool IsAnalyzing
        {
            get
            {
                return _isAnalyzing;
            }
            set
            {
                SetProperty(ref _isAnalyzing, value);
            }
        }

        public INavigationBarViewModel NavigationBarViewModel
        {
            get
            {
                return _navigationBarViewModel;
            }
            set
            {
                // Unlike the two flags, this setter raises no change notification.
                _navigationBarViewModel = value;
            }
        }

        public Command<object> ResultCommand
        {
            get
            {
                return new Command<object>(async result =>
                {
                    IsScanning = false;
                    IsAnalyzing = true;
                    // A parameter that is not a ZXing Result is stored as null.
                    _qrService.SetResult(result as Result);
                    // The overlay is shown on the UI thread, and the sheet receives the same
                    // service instance that now holds the result.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _overlayService.ShowOverlay(new QrBottomSheetViewModel(BottomSheetCloseAction, _qrService));
                    });
                });
            }
        }

        private void BottomSheetCloseAction(int mode)
        {
            // Mode 0 resumes scanning, 1 opens the material overview and 2 the material chooser;
            // any other value does nothing.
            switch (mode)
            {
                case 0:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsScanning = true;
                        IsAnalyzing = false;
                    });
                    break;
                case 1:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // In both navigating cases, the latest entry is removed from the
                        // navigation stack service before leaving.
                        _navigationStackService.DeleteLatestPage();
                        await _navigationService.NavigateAsync("/MaterialOverviewPage");
                    });
                    break;
                case 2:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        _navigationStackService.DeleteLatestPage();
                        await _navigationService.NavigateAsync("/MaterialChooserPage");
                    });
                    break;
            }
        }
    }
}
