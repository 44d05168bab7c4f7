using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using SpreaderToolbox.Services.System;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    /// <summary>
    /// Step four of the profile wizard: one border-spreading system may be picked (or none); the
    /// choice is saved into the profile before the next step.
    /// </summary>
    public class MachineProfileBoundarySpreadSystemViewModel : MachineProfileWithStepperViewModel
    {
        private readonly IMachineProfileService _machineProfileService;
        private readonly IMainThread _mainThread;
        private IReadOnlyList<MachineProfileListViewItem> _systems = new List<MachineProfileListViewItem>();

        public MachineProfileBoundarySpreadSystemViewModel(
            IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine, IMainThread mainThread)
            : base(AppResources.BoundarySpreadSystem, currentMachineProfileStateMachine, pageDialogService,
                navigationStackService, reportService)
        {
            _machineProfileService = machineProfileService;
            _mainThread = mainThread;
            // Loading starts without being awaited and failures are reported. Items holds an empty
            // list until it finishes.
            LoadSystems().ReportUnhandledCrash();
        }

        /// <summary>
        /// Having no border-spreading system is valid, so the step can always be left.
        /// </summary>
        public override bool IsNextButtonEnabled => true;

        public IList<ICellViewModel> Items { get; private set; } = new List<ICellViewModel>();

        public async Task LoadSystems()
        {
            var profile = CurrentMachineProfileStateMachine.GetCurrentProfile();
            // The rest of this method may run off the UI thread, so the change notification below
            // is sent on the main thread.
            _systems = (await _machineProfileService.GetBoundarySpreaderSystems(profile).ConfigureAwait(false)).ToList();

            // The section header comes first; the radio lookups skip it by filtering on
            // IRadioViewModel.
            var items = new List<ICellViewModel>
            {
                new SectionHeaderCellViewModel(AppResources.MyBoundarySpreadSystem)
                {
                    HasBottomSpacing = false,
                    HasTopSpacing = true,
                    HasDivider = true
                }
            };
            // The radios start with the selection the service reports for each system.
            items.AddRange(_systems.Select(system => new RadioViewModel(system.Name)
            {
                IsSelected = system.IsSelected,
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged)
            }));
            Items = items;

            _mainThread.BeginInvokeOnMainThread(() => RaisePropertyChanged(nameof(Items)));
        }

        /// <summary>
        /// Single selection: every radio but the toggled one is cleared.
        /// </summary>
        private void OnRadioToggleChanged(IRadioViewModel item)
        {
            foreach (var radio in Items.OfType<IRadioViewModel>())
            {
                radio.IsSelected = Equals(radio, item);
            }
        }

        protected override async Task<string> HandleNextButtonClicked()
        {
            // The chosen radio is mapped back to its system by title. With equal names the first
            // system wins; no selection yields null.
            var selectedTitle = Items.OfType<IRadioViewModel>().FirstOrDefault(r => r.IsSelected)?.Title;
            var selected = _systems.FirstOrDefault(s => s.Name == selectedTitle);

            var profile = CurrentMachineProfileStateMachine.GetCurrentProfile();
            // With nothing chosen the system is removed from the profile; otherwise the chosen one
            // is saved into it.
            profile = selected == null
                ? _machineProfileService.RemoveBoundarySpreaderSystem(profile)
                : await _machineProfileService.SaveBoundarySpreaderSystem(profile, selected);

            // The updated profile is handed on to decide the next step.
            return CurrentMachineProfileStateMachine.NextStep(profile);
        }
    }
}
