/*
 * Drives a one-minute calibration stopwatch. The first tap on the watch button starts Watch on a
 * worker thread. Every 10 ms, Watch pushes the elapsed seconds and hundredths into two label
 * strings on the main thread. A second tap, or the label reaching 59 seconds, clears
 * _isWatchRunning so the loop ends, locks the watch button and enables Continue. Continue parses
 * the two label strings into seconds and passes them to MeasurementPage as the "time" navigation
 * parameter, so the displayed text is what travels on, not the Stopwatch reading.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Interfaces;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using SpreaderToolbox.Views;
using SpreaderToolbox.Resx;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using System.Diagnostics;
using SpreaderToolbox.Services.System;

namespace SpreaderToolbox.ViewModels.DiaryFolder.CalibrationtestFolder
{
    public class CalibrationTestPageViewModel : BaseViewModel
    {
        #region Attributes     
        private readonly ILogger _logger;
        private readonly IMathService _mathService;
        private readonly IPageDialogService _pageDialogService;

        private MaterialTest _materialTest;
        private bool _isWatchRunning;
        private bool _isCountdownRunning;
        private readonly bool _oldTest;
        private CalibrationTest _calibrationTest;
        private double _elapsedTime;

        /// <summary>
        /// Reads and writes through to the CalibrationTest created in the constructor; an unset
        /// duration reads as 0.
        /// </summary>
        public double duration
        {
            get { return _calibrationTest.duration.GetValueOrDefault(); }

            set
            {
                _calibrationTest.duration = value;
                RaisePropertyChanged(nameof(duration));
            }
        }
        /// <summary>
        /// Holds the seconds as two digits and the fraction with its leading comma, e.g. "07" and
        /// ",42". ClickContinue concatenates and parses them, so both must keep this shape.
        /// </summary>
        public string lblDurationSS { get; set; }
        public string lblDurationFF { get; set; }
        public string btnWatchText { get; set; }
        public string lblWatch => AppResources.WatchLabel;
        public string lblMeasurement => AppResources.CalibrationMeasurement;

        /// <summary>
        /// These auto-properties raise no change notification themselves, so after construction the
        /// code that changes one raises it explicitly.
        /// </summary>
        public bool continueIsEnabled { get; set; }
        public bool btnWatchIsEnabled { get; set; }
        public string durationColor { get; set; }
        public string btnWatchColor { get; set; }

        public Command saveCalibrationCommand { get; set; }
        public Command clickWatchCommand { get; set; }
        public Command clickContinueCommand { get; set; }
        #endregion

        #region Constructors
        public CalibrationTestPageViewModel
        (
            INavigationService navigationService, 
            INavigationStackService navigationStackService,
            ILogger logger,
            IMathService mathService,
            IPageDialogService pageDialogService
        ) : base(navigationService, pageDialogService, navigationStackService)
        {
            _pageDialogService = pageDialogService;
            _logger = logger;
            _mathService = mathService;
            _calibrationTest = new CalibrationTest();
           
            clickWatchCommand = new Command(ClickStartWatch);
            clickContinueCommand = new Command(ClickContinue);
            btnWatchText = AppResources.ButtonStartWatch;
            lblDurationSS = "00";
            lblDurationFF = ",00";

            continueIsEnabled = false;
            btnWatchIsEnabled = true;

            btnWatchColor = "#339900";
            durationColor= "#b7b7b7";
        }

        #endregion

        #region Methods
        
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        private async void ClickContinue()
        {
            // The fixed comma decimal separator makes the parse independent of the device culture:
            // "12" + ",34" gives "12,34", which reads as 12.34 seconds.
            _elapsedTime = System.Convert.ToDouble(lblDurationSS + lblDurationFF, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." });
            // MeasurementPageViewModel reads this value back under the same "time" key and casts
            // it to double.
            parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "time", _elapsedTime);
            NavigateTo("MeasurementPage");
        }

        private async void ClickStartWatch()
        {
            if (!_isWatchRunning)
            {
                _isWatchRunning = true;
                _isCountdownRunning = true;
                btnWatchColor = "#ff0000";
                durationColor = "#000000";
                btnWatchText = AppResources.ButtonStopWatch;
                RaisePropertyChanged(nameof(durationColor));
                RaisePropertyChanged(nameof(btnWatchColor));
                RaisePropertyChanged(nameof(btnWatchText));
                // The loop runs on a pool thread so the UI stays responsive; this await completes
                // only when a later tap or the 59-second check clears _isWatchRunning.
                await Task.Run(() => Watch());
            }
            else if (_isWatchRunning)
            {
                // Clearing the flag ends the Watch loop at its next check. Disabling the watch
                // button means a test is timed only once, and Continue becomes available.
                _isWatchRunning = false;
                _isCountdownRunning = false;
                btnWatchIsEnabled = false;
                continueIsEnabled = true;
                RaisePropertyChanged(nameof(continueIsEnabled));
                RaisePropertyChanged(nameof(btnWatchIsEnabled));
            }
        }
        
        private async Task Watch()
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var time = DateTime.Now;
            while (_isWatchRunning)
            {
                // Label updates are marshalled to the main thread because the bound properties are
                // changed from the worker loop.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The stop runs on the main thread through ClickStartWatch, which takes its
                    // stop branch because the flag is still set.
                    if (lblDurationSS == "59")     // stop the watch after one minute
                        ClickStartWatch();

                    // The elapsed ticks become a DateTime so custom formats can split them: 12.345
                    // s gives "12" for "ss" and ",34" for ",ff", with the hundredths truncated.
                    lblDurationSS = new DateTime(DateTime.Now.Ticks - time.Ticks).ToString("ss");
                    lblDurationFF = new DateTime(DateTime.Now.Ticks - time.Ticks).ToString(",ff");

                    RaisePropertyChanged(nameof(lblDurationSS));
                    RaisePropertyChanged(nameof(lblDurationFF));
                });

                // Paces the loop at roughly one label update per 10 ms.
                System.Threading.Thread.Sleep(10);

                // ClickContinue overwrites _elapsedTime from the labels before navigating.
                _elapsedTime = stopWatch.ElapsedMilliseconds / 1000;
            }
        }

        #endregion
    }
}
