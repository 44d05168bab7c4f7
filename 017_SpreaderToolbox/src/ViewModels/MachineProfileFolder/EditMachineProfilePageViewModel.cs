/*
 * Backs the page for editing a machine profile's name and serial number. The constructor copies
 * the current profile's values into properties for display. Leaving by the arrow or the back
 * button writes the name and serial number back, stores the profile through the repository and
 * sets it as the current profile again before navigating back. Machine type and unit type are only
 * displayed and are not written back.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Extensions;
using CommunityToolkit.Mvvm.Input;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Services.MachineProfileCreation;
using Unit_Conversion.Enums;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Interfaces;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class EditMachineProfilePageViewModel : BaseViewModel
    {
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;

        /// <summary>
        /// Captured once in the constructor; the same object is modified and saved in
        /// SaveAndNavigateBack.
        /// </summary>
        private MachineProfile profile;

        public ImageSource LeftImageSource
        {
            get
            {
                return Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont();
            }
        }

        public System.Windows.Input.ICommand LeftImageCommand { get; set; }

        /// <summary>
        /// Plain properties without change notification, set once in the constructor; only
        /// MachineName and MachineNumber are read back when saving.
        /// </summary>
        public String PageTitle { get; set; }
        public String ProductTypeLabelText { get; set; }
        public String MachineType { get; set; }
        public String MachineNumberLabelText { get; set; }
        public String MachineNumber { get; set; }
        public String MachineNameLabelText { get; set; }
        public String MachineName { get; set; }
        public String MeasurementUnitTypeLabelText { get; set; }
        public String MeasurementUnitType { get; set; }

        public EditMachineProfilePageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository,
            IReportService reportService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine
            ) : base(
              pageDialogService,
              navigationStackService,
              reportService)
        {
            this._machineProfileRepository = machineProfileRepository;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            LeftImageCommand = new AsyncRelayCommand(SaveAndNavigateBack);
            InitializeVariables();
        }

        private void InitializeVariables()
        {
            // A current profile with a spreader must already be set, since nothing here checks for
            // null.
            profile = _currentMachineProfileStateMachine.GetCurrentProfile();
            PageTitle = AppResources.EditMachineProfile;
            ProductTypeLabelText = AppResources.ProductType;
            MachineType = profile.spreader.machineType;
            MachineNameLabelText = AppResources.MachineNameOptional;
            MachineName = profile.spreader.name;
            MachineNumberLabelText = AppResources.MachineNumberOptional;
            MachineNumber = profile.spreader.serialNumber;
            MeasurementUnitTypeLabelText = AppResources.UnitType;
            // The comparison ignores case, so "metric" or "METRIC" shows Metric; every other value
            // shows Imperial.
            MeasurementUnitType = profile.unitType.Equals(MeasurementSystem.METRIC.ToString(), StringComparison.OrdinalIgnoreCase) ?
                            AppResources.Metric : AppResources.Imperial;
        }

        public override async void OnBackButtonPressed()
        {
            await SaveAndNavigateBack();
        }

        private async Task SaveAndNavigateBack()
        {
            // Values are copied back as entered; an empty serial number makes the overview skip
            // its machine-number line.
            profile.spreader.name = MachineName;
            profile.spreader.serialNumber = MachineNumber;

            // The profile is stored first and then set as the current profile, so the overview
            // rebuilds its header from the saved values on its next arrival.
            await _machineProfileRepository.UpdateProfile(profile);
            _currentMachineProfileStateMachine.SetProfile(profile);

            await NavigateBack();
        }
    }
}
