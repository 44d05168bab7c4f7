/*
 * Backs the online monitoring settings page. It copies the service's current settings into three
 * boolean and five numeric field view models, and on save writes their values back as one new
 * settings object. Save first checks that every validatable field is valid and shows an alert
 * otherwise. The back button asks for confirmation when any modifiable field differs from its
 * starting value. Settings updates and navigation are started without awaiting their tasks.
 */
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.ArgusXTOnline.Common.Conversion;
using SpreaderToolbox.ArgusXTOnline.Common.Extensions;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Resources;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.Resx;
using Xamarin.Forms;
using Nito.AsyncEx;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels
{
    public class OnlineMonitoringConfigPageViewModel : BaseViewModel
    {
        private readonly IOnlineMonitoringService _onlineMonitoringService;

        public OnlineMonitoringConfigPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IOnlineMonitoringService onlineMonitoringService)
            : base(navigationService, pageDialogService, navigationStackService)
        {
            _onlineMonitoringService = onlineMonitoringService;

            LeftImageCommand = new Command(Cancel);
            saveCommand = new Command(Save);

            // Each field is seeded from Settings at construction, so Modified later compares
            // against these values, not against settings changed elsewhere afterwards.
            MonitoringEnabledViewModel = new BooleanSettingViewModel(AppResources.ArgusXTonlineMonitoring, Settings.IsMonitoringEnabled);
            LaneOptionActiveViewModel = new BooleanSettingViewModel(AppResources.ArgusXTonlineMonitoringLaneOption, Settings.IsLaneOptionActive);
            SpreadingTableOptionActiveViewModel = new BooleanSettingViewModel(AppResources.ArgusXTonlineMonitoringSpreadingTableOption, Settings.IsSpreadingTableOptionActive);

            // The shutter threshold is edited as a byte and the other four numeric settings as
            // floats, each with range limits taken from the matching ArgusXTSettings entry.
            ThresholdShutterPositionViewModel = new NumericSettingInputFieldViewModel<byte>(ArgusXTSettings.ThresholdShutterPosition, Settings.ThresholdShutterPosition, new GenericStringConverter<byte>());

            DeviationThrowingWidthViewModel =
                new NumericSettingInputFieldViewModel<float>(ArgusXTSettings.DeviationThrowingWidth, Settings.DeviationThrowingWidth, new GenericStringConverter<float>());
            DeviationDwellingTimeViewModel =
                new NumericSettingInputFieldViewModel<float>(ArgusXTSettings.DeviationDwellingTime, Settings.DeviationDwellingTime, new GenericStringConverter<float>());
            RadiusEvaluationReferencesViewModel = 
                new NumericSettingInputFieldViewModel<float>(ArgusXTSettings.RadiusEvaluationReferences, Settings.RadiusEvaluationReferences, new GenericStringConverter<float>());
            PT1FilterStepViewModel =
                new NumericSettingInputFieldViewModel<float>(ArgusXTSettings.PT1FilterStep, Settings.PT1FilterStep, new GenericStringConverter<float>());
        }

        /// <summary>
        /// Read on each access, so Save builds on the settings the service holds at the moment of
        /// saving.
        /// </summary>
        private OnlineMonitoringSettings Settings => _onlineMonitoringService.Settings;

        /// <summary>
        /// The returned task is passed to Ignore, so callers continue without waiting for the
        /// update to finish.
        /// </summary>
        private void UpdateSettings(OnlineMonitoringSettings settings) => _onlineMonitoringService.UpdateSettings(settings).Ignore();

        public Command saveCommand { get; }

        public Command LeftImageCommand { get; }

        public ImageSource LeftImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_arrow_back.png");

        public string PageTitle => AppResources.ArgusXTonline;

        public BooleanSettingViewModel MonitoringEnabledViewModel { get; }

        public BooleanSettingViewModel LaneOptionActiveViewModel { get; }

        public BooleanSettingViewModel SpreadingTableOptionActiveViewModel { get; }

        public NumericSettingInputFieldViewModel<byte> ThresholdShutterPositionViewModel { get; }

        public NumericSettingInputFieldViewModel<float> DeviationThrowingWidthViewModel { get; }

        public NumericSettingInputFieldViewModel<float> DeviationDwellingTimeViewModel { get; }

        public NumericSettingInputFieldViewModel<float> RadiusEvaluationReferencesViewModel { get; }

        public NumericSettingInputFieldViewModel<float> PT1FilterStepViewModel { get; }

        private void Cancel() => CancelAsync().Ignore();

        private async Task CancelAsync()
        {
            // Without pending changes the page closes at once; with them, choosing the cancel
            // button of the alert keeps the user on the page.
            if (HasPendingChanges)
                if (!await pageDialogService.DisplayAlertAsync(AppResources.ArgusXTSettingsPendingValuesTitle, AppResources.ArgusXTSettingsPendingValuesMessage, AppResources.ArgusXTCommonOk, AppResources.ArgusXTCommonCancel).ConfigureAwait(false))
                    return;

            await NavigateBack().ConfigureAwait(false);
        }

        private void Save()
        {
            // An invalid field blocks the save entirely: the alert is shown without waiting, and
            // nothing is written.
            if (!CanSave)
            {
                pageDialogService.DisplayAlertAsync(AppResources.ArgusXTSettingsInvalidValuesTitle, AppResources.ArgusXTSettingsInvalidValuesMessage, AppResources.ArgusXTCommonOk).Ignore();
                return;
            }

            // The numeric Values are those parsed at each field's last successful validation.
            UpdateSettings(Settings.With(
                MonitoringEnabledViewModel.Value,
                LaneOptionActiveViewModel.Value,
                SpreadingTableOptionActiveViewModel.Value,
                ThresholdShutterPositionViewModel.Value,
                DeviationThrowingWidthViewModel.Value,
                DeviationDwellingTimeViewModel.Value,
                RadiusEvaluationReferencesViewModel.Value,
                PT1FilterStepViewModel.Value));
            // Navigation starts right after the update has begun, not after it completes.
            NavigateBack().Ignore();
        }

        /// <summary>
        /// Each IValidatable property value of this view model, which here means the five numeric
        /// fields, must be valid.
        /// </summary>
        private bool CanSave => this.PropertyValuesOfType<Common.Validation.IValidatable>().All(p => p.IsValid);

        /// <summary>
        /// The three boolean and five numeric fields all implement IModifiable, so a change in any
        /// one of them counts as pending.
        /// </summary>
        private bool HasPendingChanges => this.PropertyValuesOfType<Common.Views.IModifiable>().Any(m => m.Modified);
    }
}
