/*
 * Collects the machine type, the optional serial number and name, and a metric or imperial choice
 * for a machine profile that is built through a shared step state machine. The constructor fills
 * the text fields and the radio pair from the state machine's current profile. The machine-type
 * field is handed this view model so that a picked type lands in SpreaderMachineType, which
 * controls whether Next is enabled. On Next, a new MachineProfile is built from the fields and
 * passed to the state machine, and the base class navigates to the route it returns. Back clears
 * the profile state instead of stepping back.
 */
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using Unit_Conversion.Enums;
using Xamarin.Essentials;
using Selviria.IoM.UIFramework.Services;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class MachineProfileMachineTypePageViewModel : MachineProfileWithStepperViewModel
    {
        /// <summary>
        /// Holds the unit choice that both radios mirror: each IsSelected flag is recomputed from
        /// this one value, and it is what gets written into unitType on Next.
        /// </summary>
        private MeasurementSystem _selectedMeasurementSystem;
        private SpreaderMachineType _spreaderMachineType;

        public IRadioViewModel MetricViewModel { get; }
        public IRadioViewModel ImperialViewModel { get; }
        public SelectMachineTypeFieldViewModel MachineTypeViewModel { get; }
        public TextFieldViewModel MachineNumberViewModel { get; }
        public TextFieldViewModel MachineNameViewModel { get; }
        public ISectionHeaderCellViewModel MachineInformationHeaderCell { get; }
        public ISectionHeaderCellViewModel UnitsOfMeasurementHeaderCell { get; }

        public SpreaderMachineType SpreaderMachineType
        {
            get => _spreaderMachineType;
            set
            {
                // SetProperty returns true only when the value actually changed, so the Next
                // button's enabled state is announced again only then.
                if (SetProperty(ref _spreaderMachineType, value))
                {
                    RaisePropertyChanged(nameof(IsNextButtonEnabled));
                }
            }
        }

        public override bool IsNextButtonEnabled => !(SpreaderMachineType is null);

        public MachineProfileMachineTypePageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService,
            IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine,
            IOverlayService overlayService,
            IMainThread mainThread
         ) : base(AppResources.SelectMachineType, currentMachineProfileStateMachine, pageDialogService, navigationStackService, reportService)
        {
            // The fields start from whatever the current profile holds at the moment this view
            // model is built.
            var currentProfile = CurrentMachineProfileStateMachine.GetCurrentProfile();

            MachineTypeViewModel = new SelectMachineTypeFieldViewModel(machineProfileService, currentMachineProfileStateMachine, overlayService, mainThread, AppResources.MachineType);
            MachineNumberViewModel = new TextFieldViewModel(null, null, AppResources.MachineNumberOptional)
            {
                Text = currentProfile.spreader.serialNumber
            };
            MachineNameViewModel = new TextFieldViewModel(null, null, AppResources.MachineNameOptional)
            {
                Text = currentProfile.spreader.name
            };
            // Parsing ignores case because unitType is saved lowercased below, so "metric" parses
            // back to Metric. If parsing fails, the field keeps its default value and the radios
            // reflect that value.
            if (System.Enum.TryParse(currentProfile.unitType, true, out MeasurementSystem measurementSystem))
            {
                _selectedMeasurementSystem = measurementSystem;
            }

            // Both radios share one toggle handler, which decides the choice from which radio
            // raised the command.
            MetricViewModel = new RadioViewModel(AppResources.Metric, true, CheckboxOrRadioOrientation.LEADING)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
                IsSelected = _selectedMeasurementSystem == MeasurementSystem.Metric
            };
            ImperialViewModel = new RadioViewModel(AppResources.Imperial, true, CheckboxOrRadioOrientation.LEADING)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
                IsSelected = _selectedMeasurementSystem == MeasurementSystem.Imperial
            };

            MachineInformationHeaderCell = CreateHeaderCell(AppResources.MachineInformation, true);
            UnitsOfMeasurementHeaderCell = CreateHeaderCell(AppResources.UnitOfMeasurement);

            // Passes this view model and the property name to the field so that the field can set
            // SpreaderMachineType when a type is picked.
            MachineTypeViewModel.SetPropertyWhenSelected(this, nameof(SpreaderMachineType));
        }

        private static ISectionHeaderCellViewModel CreateHeaderCell(string title, bool hasBottomSpacing = false)
        {
            return new SectionHeaderCellViewModel(title) { HasBottomSpacing = hasBottomSpacing, HasTopSpacing = true, HasDivider = true };
        }

        private void OnRadioToggleChanged(IRadioViewModel item)
        {
            // The radio that raised the command becomes the choice: the metric radio maps to
            // Metric, and any other item maps to Imperial. Both flags are then reset from that
            // single value, so only one radio stays selected.
            _selectedMeasurementSystem = MetricViewModel.Equals(item) ? MeasurementSystem.Metric : MeasurementSystem.Imperial;
            UpdateRadioViewModels();
        }

        private void UpdateRadioViewModels()
        {
            MetricViewModel.IsSelected = _selectedMeasurementSystem == MeasurementSystem.Metric;
            ImperialViewModel.IsSelected = _selectedMeasurementSystem == MeasurementSystem.Imperial;
        }

        protected override Task HandleBackButtonClicked()
        {
            // Going back from this page discards the profile in progress with Clear rather than
            // PreviousStep, and the base class then navigates back.
            CurrentMachineProfileStateMachine.Clear();

            return base.HandleBackButtonClicked();
        }

        protected override async Task<string> HandleNextButtonClicked()
        {
            // An empty route tells the base class to stay on this page.
            if (SpreaderMachineType is null)
            {
                return string.Empty;
            }

            // When there is no connection profile at all, no profile is built; the user sees a
            // hint and stays on this page.
            if (Connectivity.ConnectionProfiles is null || !Connectivity.ConnectionProfiles.Any())
            {
                await pageDialogService.DisplayAlertAsync(
                    AppResources.Hint,
                    AppResources.MachineProfileNoSave,
                    AppResources.DisplayAlertOk);

                return string.Empty;
            }

            // unitType is the lowercased enum name, so Imperial becomes "imperial", matching the
            // case-insensitive parse in the constructor.
            var spreader = new MachineProfile
            {
                unitType = _selectedMeasurementSystem.ToString().ToLower(),
                spreader = new Spreader
                {
                    machineType = SpreaderMachineType.machineType,
                    settingsMachineType = SpreaderMachineType.settingsMachineType,
                    name = MachineNameViewModel.Text,
                    serialNumber = MachineNumberViewModel.Text
                }
            };

            // The state machine takes the new profile and returns the route of the next page.
            return CurrentMachineProfileStateMachine.NextStep(spreader);
        }
    }
}
