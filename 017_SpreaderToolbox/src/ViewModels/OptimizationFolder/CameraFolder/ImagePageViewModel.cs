/*
 * Runs the image-analysis step of the Easycheck flow and holds its result for one page. On
 * navigation, the view model runs the ONNX runner on a thread-pool task over the stored payload.
 * It passes its own ImageStorage, whose change events update the cropped colour bitmap and the
 * classified bitmaps that bindings read. When the run ends, Coverage or the error image is set and
 * OK is enabled; a failed run ends in the same state with an empty result. Setting FullImage saves
 * a JPEG copy under a new id that the feedback dialog later reports, and the accept and redo
 * commands record coverage or offer feedback before leaving the page.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SkiaSharp;
using ValteRel.Models;
using ValteRel.Runner;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder.DialogViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Preferences = Xamarin.Essentials.Preferences;
using AppResources = SpreaderToolbox.Resx.AppResources;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using DevicePlatform = Xamarin.Essentials.DevicePlatform;
using ImageSource = Xamarin.Forms.ImageSource;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder
{
    public class ImagePageViewModel : BaseViewModel
    {
        private readonly IFileService _fileService;
        private readonly ImageConverter _imageConverter;
        private readonly IDiaryStateService _diaryStateService;
        private readonly ILogger _logger;
        private readonly IOverlayService dialogService;
        private readonly IEasycheckFeedbackService easycheckFeedbackService;
        private readonly IFileService fileService;
        private readonly IDiaryStateService diaryStateService;
        private readonly ImageConverter imageResizer;
        private readonly IOnnxRunner onnxRunner;
        private bool isRunning;
        private bool okEnabled;
        private bool invalid;
        private double? coverage;
        private ImageSource source;
        private byte[] fullImage;
        /// <summary>
        /// Created once per view model and handed to the runner; the constructor subscribes to its
        /// events and OnRemovedFromViewStack removes that subscription.
        /// </summary>
        private ImageStorage imageStorage;
        /// <summary>
        /// Set by Process or by the failure path in OnNavigatedTo, and read by AcceptCommand
        /// through IsValid; it stays null until one of them has run.
        /// </summary>
        private EasyCheckResult easyCheckResult;
        private SKBitmap coloredBackGroundImage;
        private SKBitmap[] predictedImages;

        public ImagePageViewModel(IPageDialogService pageDialogService,
            IFileService fileService,
            IDiaryStateService diaryStateService,
            ImageConverter imageResizer,
            INavigationStackService navigationStackService,
            IOnnxRunner onnxRunner,
            ILoggerFactory loggerFactory,
            IOverlayService dialogService,
            IReportService reportService,
            IEasycheckFeedbackService easycheckFeedbackService) :
            base(pageDialogService, navigationStackService, reportService)
        {
            _logger = loggerFactory.CreateLogger<ImagePageViewModel>(this);
            this.dialogService = dialogService;
            this.easycheckFeedbackService = easycheckFeedbackService;

            this.fileService = fileService;
            this.diaryStateService = diaryStateService;
            this.imageResizer = imageResizer;
            this.onnxRunner = onnxRunner;
            imageStorage = new ImageStorage();

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            imageStorage.PropertyChanged += OnNeuronalNetworkImagingServicePropertyChanged;
        }

        protected void OnNeuronalNetworkImagingServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The case labels must match the property names ImageStorage raises; any other
                // property name is ignored.
                case "CroppedColorImage":
                    ColoredBackGroundImage = imageStorage.CroppedColorImage;
                    break;
                case "ClassifiedImages":
                    // Copied into a new array, so bindings get a fresh reference each time the
                    // classified list changes.
                    PredictedImages = imageStorage.ClassifiedImages.ToArray();
                    RaisePropertyChanged(nameof(PredictedImages));
                    break;
            }
        }

        public SKBitmap ColoredBackGroundImage
        {
            get => coloredBackGroundImage;
            set => SetProperty(ref coloredBackGroundImage, value);
        }

        public SKBitmap[] PredictedImages
        {
            get => predictedImages;
            set => SetProperty(ref predictedImages, value);
        }

        public bool IsRunning
        {
            get => isRunning;
            set => SetProperty(ref isRunning, value);
        }

        public bool OkEnabled
        {
            get => okEnabled;
            set => SetProperty(ref okEnabled, value);
        }

        public bool Invalid
        {
            get => invalid;
            set => SetProperty(ref invalid, value);
        }

        public string PageTitle => AppResources.ImagePagePageTitle;
        public double? Coverage
        {
            get => coverage;
            set => SetProperty(ref coverage, value);
        }
        public ImageSource Source
        {
            get => source;
            set => SetProperty(ref source, value);
        }

        public byte[] FullImage
        {
            get => fullImage;
            set
            {
                SetProperty(ref fullImage, value);
                // The size is read here: the view that sets FullImage disposes this bitmap next.
                var background = ColoredBackGroundImage?.Info;
                // The JPEG is written on a thread-pool task so the setter returns at once; any
                // failure, including a missing background size, is only logged.
                Task.Run(() =>
                {
                    try
                    {
                        // A new id is made for each assignment; it becomes part of the file name
                        // and is kept as guidProc, which RedoCommand sends as ProcessedImageId.
                        var id = Guid.NewGuid().ToString();
                        diaryStateService.easycheckState.guidProc = id;
                        var photoAsArray = fullImage;
                        // The converter is given the colour bitmap's width and height read before
                        // the task started.
                        var renderPhoto = imageResizer.ConvertImageToJpeg(photoAsArray, background.Value.Width, background.Value.Height);
                        fileService.StoreEasyImage("image_" + id + "_gray_ai.jpeg", new System.IO.MemoryStream(renderPhoto));
                    }
                    catch (Exception e)
                    {
                        _logger.LogError("Easycheck Store Image, FAiled to store easy images", e);
                    }
                    return;
                });
            }
        }

        public ICommand AcceptCommand
        {
            get => new AsyncRelayCommand(async () =>
            {
                try
                {
                    // Coverage above 30 asks for confirmation, and DisplayAlertAsync returns false
                    // when the cancel button is chosen, which clears Coverage; a null Coverage
                    // compares as false, so no alert appears.
                    if (Coverage > 30 && await pageDialogService.DisplayAlertAsync(AppResources.ImagePageDisplayAlertWarnung,
                                AppResources.ImagePageDisplayAlertHoheD,
                                AppResources.ImagePageDisplayAlertJa, AppResources.ImagePageDisplayAlertNein) == false)
                    {
                        Coverage = null;
                    }
                    // A valid result stores ten times the coverage, so 25 becomes 250; a declined
                    // or invalid result stores null. If the state service or its state is null,
                    // nothing is stored.
                    diaryStateService?.easycheckState?.UpdateCoverage(new System.Collections.Generic.KeyValuePair<EasyCheckEnum.ImageAlg, double?>(EasyCheckEnum.ImageAlg.MlProc, easyCheckResult.IsValid ? Coverage*10 : null));
                }
                catch (Exception e)
                {
                    _logger.LogError(e.Message);
                }

                // Android passes true as a third NavigateTo argument, while other platforms use
                // the one-argument form; the target page is the same for valid and invalid
                // results.
                if (easyCheckResult.IsValid)
                {
                    if (DeviceInfo.Platform == DevicePlatform.Android) await NavigateTo("EasycheckPhotoPage", null, true);
                    else await NavigateTo("EasycheckPhotoPage");
                }
                else
                {
                    if (DeviceInfo.Platform == DevicePlatform.Android) await NavigateTo("EasycheckPhotoPage", null, true);
                    else await NavigateTo("EasycheckPhotoPage");
                }
            });
        }

        public ICommand RedoCommand
        {
            get => new AsyncRelayCommand(async () =>
            {
                // The feedback dialog is shown as long as that preference key is absent; once the
                // key exists, the latest page is removed and the camera page opened instead.
                if (!Preferences.ContainsKey("PREF_KEYS_DONT_SEND_FEEDBACK"))
                {
                    // Prediction uses the same tenfold scale as the stored coverage, so 12.5
                    // becomes 125, and a null Coverage stays null.
                    await dialogService.ShowOverlay(new FeedbackDialogViewModel(easycheckFeedbackService, navigationStackService, new Feedback
                    {
                        CreatedAt = DateTime.Now,
                        OriginalImageId = diaryStateService.easycheckState.guidOrig,
                        ProcessedImageId = diaryStateService.easycheckState.guidProc,
                        Prediction = Coverage * 10,
                    }));
                }
                else
                {
                    navigationStackService.DeleteLatestPage();
                    await navigationStackService.NavigateTo("CameraBasePage", null);
                }
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Set before the task starts so the busy state shows at once; Process or the catch
            // below clears it.
            IsRunning = true;
            Task.Run(async () =>
            {
                try
                {
                    await Process();
                }
                catch (Exception e)
                {
                    _logger.LogError(e.Message);
                    // A failed run counts as an invalid result, so OK still lets the user continue.
                    easyCheckResult = new EasyCheckResult();
                    Source = ResourceLoader.ScanErrorEasycheck;
                    Invalid = true;
                    OkEnabled = true;
                    IsRunning = false;
                }
                return;
            });
        }

        private async Task Process()
        {
            // The runner gets this view model's imageStorage, whose change events are handled in
            // OnNeuronalNetworkImagingServicePropertyChanged; a null state service or state passes
            // a null payload.
            easyCheckResult = onnxRunner.ProcessImageFullAi(diaryStateService?.easycheckState?.payload, imageStorage, false);

            // An invalid result shows the error image and leaves Coverage unchanged, while a valid
            // one sets Coverage, which both commands scale by ten.
            if (!easyCheckResult.IsValid)
            {
                Source = ResourceLoader.ScanErrorEasycheck;
                Invalid = true;
            }
            else
            {
                Coverage = easyCheckResult.Coverage;
            }
            // OK is enabled whatever the result, so the user can always move on from this page.
            OkEnabled = true;
            IsRunning = false;
        }

        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();
            // Detaches the handler added in RegisterEvents, so the storage no longer holds a
            // reference to this view model.
            imageStorage.PropertyChanged -= OnNeuronalNetworkImagingServicePropertyChanged;
        }
    }
}
