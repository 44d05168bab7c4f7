/*
 * Runs the timed part of the calibration-aid process as two consecutive countdowns on one timer
 * field. The first is a fixed 10-second settling countdown; the second is a main countdown whose
 * length comes from the calibration-aid service but is at least 10 seconds. OnNavigatedTo starts
 * the first; when it reaches zero, its handler detaches itself and starts the second, and when
 * that reaches zero the page moves on to the success page. TimerTimeLeftMs and MaxTime feed the
 * progress display, and vibration-and-sound signals mark the starts and the 50, 25 and 5 percent
 * points of the main countdown. Cancel and back both stop the timer through DisposeTimers.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Timers;
using Selviria.IoM.UIFramework;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.System.Interfaces;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    public class CalibrationAidTimerPageViewModel : BaseViewModel
    {
        public const int START_TIMER_TIME_MS = 10000; //Setting up 10 seconds timer to do initial steps - can be changed for testing purposes to 6000.
        public const int TIMER_INTERVAL_MS = 100; //Setting up interval between each tick of main timer to 100ms.
        public const int MIN_TIMER_TIME_MS = 10000; //Setting up min value of main timer to 10 seconds.

        private readonly ICalibrationAidService calibrationAidService;
        private readonly IMainThread _mainThread;
        private readonly ISignalService signalService;

        /// <summary>
        /// Track which Elapsed handler is attached, so DisposeTimers knows which one to detach.
        /// </summary>
        private bool isInitTimerOn;
        private bool isMainTimerOn;
        /// <summary>
        /// Counts the main-countdown signals already given; each percentage case fires only when
        /// the count matches its position, so each signal comes once and in order.
        /// </summary>
        private short signalNumberPassed;

        /// <summary>
        /// Holds whichever countdown is running; StartMainTimer replaces it with a new instance
        /// after the init handler has stopped the old one.
        /// </summary>
        private Timer timer;

        public string PageTitle { get; set; }
        public string CancelLabel { get; set; }

        private string labelText;
        public string LabelText
        {
            get => labelText;
            set => SetProperty(ref labelText, value);
        }

        public string ProgressValueLabel
        {
            get
            {
                // Adding 999 ms rounds up to the next whole second, so 00:00 appears only at
                // exactly zero. For example, 9100 ms becomes 10099 ms and shows 00:10, and 100 ms
                // shows 00:01.
                var timeLeft = TimerTimeLeftMs == 0 ? TimeSpan.Zero : TimeSpan.FromMilliseconds(TimerTimeLeftMs + 999);
                return $"{timeLeft:mm\\:ss}";
            }
        }

        private Color baseColor;
        public Color BaseColor
        {
            get => baseColor;
            set => SetProperty(ref baseColor, value);
        }

        private Color progressColor;
        public Color ProgressColor
        {
            get => progressColor;
            set => SetProperty(ref progressColor, value);
        }

        public ICommand CancelCommand { get; set; }

        private double timerTimeLeftMs;
        public double TimerTimeLeftMs
        {
            get => timerTimeLeftMs;
            set
            {
                SetProperty(ref timerTimeLeftMs, value);
                // ProgressValueLabel is computed from this value, so its change is raised here for
                // the label to update on each tick.
                RaisePropertyChanged(nameof(ProgressValueLabel));
            }
        }

        private int maxTime;
        public int MaxTime
        {
            get => maxTime;
            set => SetProperty(ref maxTime, value);
        }

        private int mainTime = START_TIMER_TIME_MS;

        public CalibrationAidTimerPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            INavigationStackService navigationStackService, ICalibrationAidService calibrationAidService, IMainThread mainThread,
            ISignalService signalService, IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.calibrationAidService = calibrationAidService;
            this._mainThread = mainThread;
            this.signalService = signalService;

            // Keeps the display awake during the countdowns; the setting is applied through the
            // main-thread dispatcher.
            _mainThread.BeginInvokeOnMainThread(() =>
            {
                DeviceDisplay.KeepScreenOn = true;
            });

            InitializeLocales();
            InitializeVariables();
            InitializeCommands();
        }

        private void InitializeLocales()
        {
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");

            string labelText = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidTimerPageProcesStarts");
            LabelText = string.Format(labelText, calibrationAidService.GetIsSlideOpeningVersion() == true ? TranslationLoader.LoadCalibrationAidTranslation("SlideOpening") : TranslationLoader.LoadCalibrationAidTranslation("SideshiftOpening"));
            CancelLabel = AppResources.Cancel;
        }

        private void InitializeVariables()
        {
            signalNumberPassed = 0;
            BaseColor = Colors.Divider;
            ProgressColor = Colors.Primary;
        }

        private void InitializeCommands()
        {
            CancelCommand = new Command(async () =>
            {
                await Cancel();
            });
        }

        private async Task Cancel()
        {
            // Stops the countdown before leaving so ticks no longer fire after navigation.
            DisposeTimers();
            await NavigateTo("CalibrationAidBucketVolumePage", null, true);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            StartInitTimer();
        }

        //Starts first timer to wait 10 seconds to get into stable state.
        private void StartInitTimer()
        {
            TimerTimeLeftMs = START_TIMER_TIME_MS;
            MaxTime = START_TIMER_TIME_MS;
            timer = new Timer(TIMER_INTERVAL_MS);
            timer.Elapsed += InitTimerOnElapsed;
            timer.Start();
            isInitTimerOn = true;
            // The main countdown length is fixed here for this run: a stored 8000 ms is raised to
            // 10000 ms, while 30000 ms stays 30000 ms.
            mainTime = Math.Max(calibrationAidService.GetMainTimerTime().Item1, MIN_TIMER_TIME_MS);
            // A single signal marks the start of the settling countdown.
            signalService.DoVibrateAndSoundSignalization(1, 250);
        }

        //Starts main timer with previously set-up time.
        private void StartMainTimer()
        {
            string labelText = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidTimerPageProcesActive");
            LabelText = string.Format(labelText, calibrationAidService.GetIsSlideOpeningVersion() == true ? TranslationLoader.LoadCalibrationAidTranslation("SlideOpening") : TranslationLoader.LoadCalibrationAidTranslation("SideshiftOpening"));
            TimerTimeLeftMs = mainTime;
            MaxTime = mainTime;
            timer = new Timer(TIMER_INTERVAL_MS);
            timer.Elapsed += MainTimerOnElapsed;
            timer.Start();
            isMainTimerOn = true;
        }

        private void InitTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            TimerTimeLeftMs -= TIMER_INTERVAL_MS;
            // Starting from 10000 ms in 100 ms steps, zero is reached after 100 ticks; the handler
            // is then detached before the main countdown reuses the field.
            if (timerTimeLeftMs == 0)
            {
                timer.Stop();
                timer.Elapsed -= InitTimerOnElapsed;
                isInitTimerOn = false;
                signalService.DoVibrateAndSoundSignalization(1, 250);
                StartMainTimer();
            }
        }

        private async void MainTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            TimerTimeLeftMs -= TIMER_INTERVAL_MS;

            if (TimerTimeLeftMs != 0)
            {
                // Percentage of time left, rounded. Consecutive ticks can round to the same value;
                // with 20000 ms, both 10100 ms (50.5) and 9900 ms (49.5) round to 50, so the
                // signalNumberPassed checks allow one signal per threshold.
                int progress = (int)Math.Round(TimerTimeLeftMs * 100.0 / mainTime);
                switch (progress)
                {
                    case 50:
                        if (signalNumberPassed == 0)
                        {
                            signalService.DoVibrateAndSoundSignalization(1, 250);
                            signalNumberPassed++;
                        }
                        break;
                    case 25:
                        if (signalNumberPassed == 1)
                        {
                            // The number of pulses grows as time runs out: one at half, two at a
                            // quarter, four at five percent.
                            signalService.DoVibrateAndSoundSignalization(2, 250);
                            signalNumberPassed++;
                        }
                        break;
                    case 5:
                        if (signalNumberPassed == 2)
                        {
                            signalService.DoVibrateAndSoundSignalization(4, 250);
                            signalNumberPassed++;
                        }

                        break;
                }
            }
            else
            {
                // Stops and detaches the timer before navigating, so no later tick runs the
                // navigation again.
                timer.Stop();
                timer.Elapsed -= MainTimerOnElapsed;
                isMainTimerOn = false;
                await NavigateTo("CalibrationAidTimerSuccessPage");
            }
        }

        public override async void OnBackButtonPressed()
        {
            DisposeTimers();
            await NavigateBack();
        }

        private void DisposeTimers()
        {
            // Stops the timer if it is running and detaches whichever handler the flags mark as
            // attached; it does nothing when no countdown has started.
            if (timer != null)
            {
                if (timer?.Enabled == true)
                {
                    timer.Stop();
                }
                if (isMainTimerOn)
                {
                    timer.Elapsed -= MainTimerOnElapsed;
                    isMainTimerOn = false;
                }
                if (isInitTimerOn)
                {
                    timer.Elapsed -= InitTimerOnElapsed;
                    isInitTimerOn = false;
                }
            }
        }
    }
}
