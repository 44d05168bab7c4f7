/*
 * Backs a camera page that takes captured raw pixel data, encodes it as JPEG, records it in the
 * shared diary state and then opens the image page. The appearing and disappearing commands toggle
 * cameraLoading, and photoData is cleared whenever the page leaves. Navigation is split by
 * platform: Android uses the base view model's navigation, while other platforms go through the
 * navigation stack service with the shared parameters. The JPEG file is written in the background
 * while navigation continues.
 */
using System;
namespace SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder
{
    using CommunityToolkit.Mvvm.Input;
    using Prism.Navigation;
    using Prism.Services;
    using SpreaderToolbox.Core.Interfaces;
    using SpreaderToolbox.Core.Services;
    using SpreaderToolbox.DependencyServices.ServiceInterfaces;
    using SpreaderToolbox.DependencyServices.StateServiceInterface;
    using SpreaderToolbox.Enum;
    using SpreaderToolbox.Resx;
    using ValteRel.Models;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Essentials;

    public class CameraBasePageViewModel : BaseViewModel
    {
        public ICommand appearingCommand { get; }

        public ICommand disapparingCommand { get; }

        public ICommand cancelCommand { get; set; }

        public Orientation pageOrientation { get; set; }

        /// <summary>
        /// Reset to an empty array, not null, each time the page disappears.
        /// </summary>
        public byte[] photoData { get; set; }

        public bool canCapture { get; set; }

        /// <summary>
        /// True from disappearing until the next appearing, so it is false only while the page is
        /// shown.
        /// </summary>
        public bool cameraLoading { get; set; }

        private readonly ImageConverter _imageResizer;

        private readonly IFileService _fileService;

        private readonly IDiaryStateService _diaryStateService;

        public string PageTitle => AppResources.CameraBasePageTitle;

        public string CancelText => AppResources.Cancel;

        public float CAMERA_BUTTON_CONTAINER_WIDTH = 70f;

        public CameraBasePageViewModel(ImageConverter imageResizer, IFileService fileService, IDiaryStateService diaryStateService, IPageDialogService pageDialogService,
            INavigationStackService navigationStackService, IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.appearingCommand = new RelayCommand(this.OnAppearing);
            this.disapparingCommand = new RelayCommand(this.OnDisappearing);

            this.cancelCommand = new AsyncRelayCommand(this.Cancel);

            this._imageResizer = imageResizer;
            this._fileService = fileService;
            this._diaryStateService = diaryStateService;
        }

        /// <summary>
        /// Async void because it overrides a void navigation hook, so the caller does not observe
        /// the awaited back navigation.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Wenn im ImagePageViewModel abgebrochen wurde, dann nach hinten springen
            if (parameters.ContainsKey("ios_back"))
            {
                await this.navigationStackService.GoBack(this.parameters, null, true);
            }
        }

        public async Task AddPhoto(ImagePayload data)
        {
            // Empty pixel data skips encoding and storage, but the method still navigates to the
            // image page below.
            if (data.RgbData.Length > 0)
            {
                var jpeg = this._imageResizer.ConvertImageToJpeg(data.RgbData, (uint)data.Width, (uint)data.Height);

                // The new payload keeps the original width, height and bytes per pixel but carries
                // the JPEG bytes in place of the raw pixels.
                data = new ImagePayload(jpeg, data.Width, data.Height, data.BytesPerPixel);

                this._diaryStateService.easycheckState.payload = data;

                // The same GUID goes into the state and into the stored file name, giving for
                // example image_<guid>.json.
                var guidOrig = Guid.NewGuid().ToString();
                this._diaryStateService.easycheckState.guidOrig = guidOrig;
                // Not awaited, so the write may still be running when navigation to ImagePage
                // starts.
                Task.Run(() =>
                this._fileService.StoreEasyImage($"image_{guidOrig}.json", new System.IO.MemoryStream(jpeg)));
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await this.NavigateTo("ImagePage");
            }
            else
            {
                await this.navigationStackService.NavigateTo("ImagePage", parameters);
            }
        }

        private void OnAppearing()
        {
            this.cameraLoading = false;
        }

        private void OnDisappearing()
        {
            this.cameraLoading = true;
            this.ResetPhotoEdit();
        }

        private void ResetPhotoEdit()
        {
            this.photoData = new byte[0];
        }
        
        /// <summary>
        /// Uses the same platform split as AddPhoto for navigation.
        /// </summary>
        private async Task Cancel()
        {
            // Wenn die CameraBasePage auf der AND als Modal Page angezeigt wird
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await this.NavigateBack();
            }
            // Auf der iOS als Page
            else
            {
                await this.navigationStackService.GoBack(this.parameters, true);
            }
        }
    }
}
