/*
 * Second step of the calibration test: it receives the timed duration as the "time" navigation
 * parameter and collects the measured quantity typed by the user. The measurement setter keeps
 * Continue enabled only for text that parses with a decimal comma, and Continue parses it again
 * into _input before returning to the home page.
 */
using System.Globalization;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ViewModels.DiaryFolder.CalibrationtestFolder
{
    class MeasurementPageViewModel : BaseViewModel
    {
        // The entry's mask ("XX,XX") writes a comma as the decimal separator, whatever the culture.
        private static readonly NumberFormatInfo DecimalComma = new NumberFormatInfo { NumberDecimalSeparator = "," };

        /// <summary>
        /// Seconds timed on CalibrationTestPage; stays 0 until a "time" parameter arrives.
        /// </summary>
        private double time;
        private double _input;

        private string _measurement;
        private NavigationParameters _parameters;

        private readonly ILogger _logger;
        private readonly IMathService _mathService;
        private readonly IPageDialogService _pageDialogService;

        public string measurement {
            get
            {
                return _measurement;
            }

            set
            {
                _measurement = value;
                // Continue is enabled only when the entry parses as a number with the mask's
                // decimal comma. "12,50" and "9,5" enable it.
                if (double.TryParse(_measurement, NumberStyles.Float, DecimalComma, out _))
                {
                    continueIsEnabled = true;
                }
                else
                {
                    continueIsEnabled = false;
                }
                RaisePropertyChanged(nameof(continueIsEnabled));
                RaisePropertyChanged(nameof(measurement));
            }
        }
        public string lblKg => AppResources.CalibrationMeasurement;
        public bool continueIsEnabled { get; set; }
        public Command clickContinueCommand { get; set; }

        public MeasurementPageViewModel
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
            clickContinueCommand = new Command(ClickContinue);
            continueIsEnabled = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The as-cast yields null for any other INavigationParameters implementation, in which
            // case time keeps its previous value.
            _parameters = parameters as NavigationParameters;
            if (_parameters != null && _parameters.ContainsKey("time"))
            {
               // The unboxing cast assumes the returned object is a boxed double, which is what
               // CalibrationTestPageViewModel stores.
               time = (double)NavigationParameterService.GetSpecificValue(_parameters, "time");
            }

            base.OnNavigatedTo(parameters);
        }

        private async void ClickContinue()
        {
            // Re-parsing guards against the command firing with text that does not parse; then the
            // page stays open and TryParse leaves _input at 0.
            if (!double.TryParse(measurement, NumberStyles.Float, DecimalComma, out _input))
            {
                return;
            }
            NavigateHome();
        }
    }
}
