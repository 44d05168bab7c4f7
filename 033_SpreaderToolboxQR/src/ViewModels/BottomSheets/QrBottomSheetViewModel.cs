/*
 * Shows a progress view while the QR service evaluates a result, then a result view whose text,
 * image and button meanings depend on the resulting state. The constructor builds the navigation
 * bar and both button commands, which all report to the caller's close callback with an integer
 * code. It then starts the evaluation without awaiting it. When the evaluation ends, the state and
 * every display property are set on the main thread, and the progress view is swapped for the
 * result view.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using CommunityToolkit.Mvvm.ComponentModel;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.QR.Enums;
using SpreaderToolbox.QR.Resx;
using SpreaderToolbox.QR.Services;
using Xamarin.Forms;

namespace SpreaderToolbox.QR.ViewModels.BottomSheets
{
    [ObservableObject]
    public partial class QrBottomSheetViewModel : BottomSheetViewModel, IBottomSheetWithNavigationViewModel
    {
        private readonly IQrService _qrService;
        private bool _progressViewVisible;
        private bool _resultViewVisible;
        private INavigationBarViewModel _navigationBarViewModel;
        private QrState _qrState;
        private ImageSource _svgStateImage;
        private string _primaryButtonText;
        private string _secondaryButtonText;
        /// <summary>
        /// Fixed illustration and text for the progress view; they do not change with the state.
        /// </summary>
        public ImageSource SvgImageScanning => ResourceLoader.DataSheetIllustration;
        public string LoadingText => AppResources.QrLoadingText;
        private string _stateText;

        public ImageSource SvgStateImage
        {
            get => _svgStateImage;
            set => SetProperty(ref _svgStateImage, value);
        }

        public string StateText
        {
            get => _stateText;
            set => SetProperty(ref _stateText, value);
        }

        public string SecondarybuttonText
        {
            get => _secondaryButtonText;
            set => SetProperty(ref _secondaryButtonText, value);
        }

        public string PrimaryButtonText
        {
            get => _primaryButtonText;
            set => SetProperty(ref _primaryButtonText, value);
        }

        public ICommand SecondaryButtonAction { get; }
        public ICommand PrimaryButtonAction { get; }

        public bool ProgressViewVisible
        {
            get => _progressViewVisible;
            set => SetProperty(ref _progressViewVisible, value);
        }

        public bool ResultViewVisible
        {
            get => _resultViewVisible;
            set => SetProperty(ref _resultViewVisible, value);
        }

        public QrState QrState
        {
            get => _qrState;
            set => SetProperty(ref _qrState, value);
        }

        public QrBottomSheetViewModel(Action<int> closeAction, IQrService qrService) : base(false, true, true)
        {
            _qrService = qrService;
            // The sheet opens in the progress state, and RunEvaluation later reverses both flags.
            ProgressViewVisible = true;
            ResultViewVisible = false;

            NavigationBarViewModel = new NavigationBarViewModel(AppResources.QrBottomSheetTitle)
            {
                TrailingImageSource = new FontImageSource
                {
                    Glyph = Icons.CLOSE,
                    Color = Colors.Primary,
                    FontFamily = "UIFrameworkIcons",
                    Size = 24
                },
                TrailingCommand = new Command(() => { closeAction.Invoke(0); })
            };

            SecondaryButtonAction = new Xamarin.Forms.Command(() =>
            {
                // With Error the buttons read cancel and re-scan, so secondary sends 2 and primary
                // sends 0. Otherwise they read scan more and close, so secondary sends 0 and
                // primary sends 1.
                if (QrState != QrState.Error)
                    closeAction.Invoke(0);
                else
                    closeAction.Invoke(2);
            });
            PrimaryButtonAction = new Xamarin.Forms.Command(async () =>
            {
                if (QrState != QrState.Error)
                    closeAction.Invoke(1);
                else
                    closeAction.Invoke(0);
            });
            // Not awaited, so the constructor returns while the progress view is still showing.
            RunEvaluation();
        }


        private async Task RunEvaluation()
        {
            await _qrService.EvaluateResult();
            // The bound properties raise change notifications for the UI, and the code after the
            // await may not run on the main thread, so all updates are posted there.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The service state is read once, and every later choice in this block uses that
                // copy.
                QrState = _qrService.QrState;
                PrimaryButtonText = QrState == QrState.Error ? AppResources.QrReScanText : AppResources.QrCloseText;
                SecondarybuttonText = QrState == QrState.Error ? AppResources.QrCancelText : AppResources.QrScanMoreText;
                // Any state that is neither Error nor Success shows the updated text.
                StateText = QrState == QrState.Error
                    ? AppResources.QrErrorText
                    : QrState == QrState.Success
                        ? AppResources.QrSuccessText
                        : AppResources.QrUpdatedText;
                // Every state except Error gets the success image.
                SvgStateImage = QrState.Error == QrState ? ResourceLoader.ErrorState : ResourceLoader.SuccessState;
                // The visibility flags change last, so the result view is already filled when it
                // appears.
                ProgressViewVisible = false;
                ResultViewVisible = true;
            });
        }

        /// <inheritdoc />
        public INavigationBarViewModel NavigationBarViewModel
        {
            get => _navigationBarViewModel;
            // No change notification is raised here; the value is set once in the constructor.
            set => _navigationBarViewModel = value;
        }
    }
}
