/*
 * Lists the spread discs available for the profile being built as checkboxes and stores the ticked
 * discs on that profile. Each time the page appears, the list is reloaded from the machine profile
 * service, and a section header is placed ahead of the checkboxes in one cell list. This view
 * model handles ticking by flipping the checkbox's own flag, and Next stays enabled only while at
 * least one box is ticked. On Next, ticked checkboxes are mapped back to their discs by title and
 * written into the profile through the shared state machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using CommunityToolkit.Mvvm.Input;
using Prism.AppModel;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class MachineProfileSpreadDiscSelectionViewModel : MachineProfileWithStepperViewModel, IPageLifecycleAware
    {
        private readonly IMachineProfileService _machineProfileService;

        private ISectionHeaderCellViewModel _availableDiscsSectionHeaderViewModel;
        /// <summary>
        /// Source list kept alongside the cells so that GetDisc can map a checkbox title back to
        /// its disc.
        /// </summary>
        private IList<CustomDiscItem> _availableSpreaderDiscs = new List<CustomDiscItem>();

        public IReadOnlyList<ICellViewModel> CheckboxItems { get; private set; } = new List<ICellViewModel>();

        public string SpreadDiscInfoText => AppResources.SpreadDiscInfoText;

        private bool _isLoading = true;
        /// <summary>
        /// OfType skips the header cell that sits at the start of CheckboxItems.
        /// </summary>
        public override bool IsNextButtonEnabled => CheckboxItems.OfType<ICheckboxViewModel>().Any(item => item.IsSelected);
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public MachineProfileSpreadDiscSelectionViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService,
            IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine
            ) : base(AppResources.SelectSpreadDisc, currentMachineProfileStateMachine, pageDialogService, navigationStackService, reportService)
        {
            _machineProfileService = machineProfileService;

            _availableDiscsSectionHeaderViewModel = new SectionHeaderCellViewModel(AppResources.AvailableSpreadDiscs)
            {
                HasDivider = true,
                HasTopSpacing = true,
                HasBottomSpacing = false
            };
        }

        private async Task InitializeSpreaderDiscs()
        {
            try
            {
                IsLoading = true;

                var currentProfile = CurrentMachineProfileStateMachine.GetCurrentProfile();
                // The await resumes on the captured context, so the code that follows stays on the UI thread.
                var result = await _machineProfileService.GetAvailableSpreaderDiscs(currentProfile, true);

                // Materialized once so that the cells and the later GetDisc lookups work from the
                // same list.
                _availableSpreaderDiscs = result.ToList();

                var items = _availableSpreaderDiscs.Select(CreateCheckBoxViewModel).ToList();
                // The header sits at index 0, so not every cell is a checkbox, and the code that
                // reads the cells filters them by type.
                items.Insert(0, _availableDiscsSectionHeaderViewModel);
                CheckboxItems = items;

                // CheckboxItems has a plain private setter, so its change is raised by hand, along
                // with Next, whose state depends on the new cells.
                RaisePropertyChanged(nameof(CheckboxItems));
                RaisePropertyChanged(nameof(IsNextButtonEnabled));
            }
            finally
            {
                IsLoading = false;
            }

            // Checked after the finally block so the loading indicator is already off before the
            // alert appears; an empty result always gets the no-connection message.
            if (_availableSpreaderDiscs.Count == 0)
            {
                await pageDialogService.DisplayAlertAsync(
                    AppResources.EasyMixWarning,
                    AppResources.MachineprofileNoInternetConnection,
                    AppResources.DisplayAlertOk);
            }
        }

        protected override Task<string> HandleNextButtonClicked()
        {
            // The list is built here, before the callback, so the profile receives the discs that
            // were ticked at the moment Next was pressed.
            var selectedDiscs = CheckboxItems.OfType<CheckboxViewModel>()
                .Where(i => i.IsSelected)
                .Select(GetDisc)
                .ToList();

            return Task.FromResult(
                CurrentMachineProfileStateMachine.NextStep(profile =>
                {
                    profile.spreader.discs = selectedDiscs;
                }));
        }

        public void OnAppearing()
        {
            // Runs on every appearance, so the cells are rebuilt from each disc's isPicked, and
            // ticks made earlier on this page are replaced by what the service returns.
            InitializeSpreaderDiscs().ThrowOnMainThread();
        }

        public void OnDisappearing()
        {
            // nothing here right now
        }

        private void OnCheckboxToggleChanged(ICheckboxViewModel item)
        {
            if (item is null)
            {
                return;
            }

            // The handler flips the flag itself; the command receives its checkbox as the
            // parameter, which is set in CreateCheckBoxViewModel.
            item.IsSelected = !item.IsSelected;

            RaisePropertyChanged(nameof(IsNextButtonEnabled));
        }

        private ICellViewModel CreateCheckBoxViewModel(CustomDiscItem disc)
        {
            var c = new CheckboxViewModel(disc.name)
            {
                IsSelected = disc.isPicked,
                ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged)
            };
            // Set after construction because the object initializer cannot refer to c itself; this
            // makes the toggled command receive its own checkbox.
            c.ToggledCommandParameter = c;
            return c;
        }

        private Disc GetDisc(CheckboxViewModel viewModel)
        {
            // Matches by title, ignoring case, and takes the first disc with that name; First
            // throws if no disc name matches.
            return _availableSpreaderDiscs.First(d => string.Equals(d.name, viewModel.Title, StringComparison.OrdinalIgnoreCase)).disc;
        }
    }
}
