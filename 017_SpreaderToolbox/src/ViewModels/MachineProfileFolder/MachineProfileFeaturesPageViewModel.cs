/*
 * Drives the feature-selection step of machine profile creation. On construction it fetches the
 * features available for the current profile from the profile service, turns each into a checkbox
 * cell under a section header, and notifies the UI on the main thread. When Next is pressed, the
 * ticked checkboxes are mapped back to features by title and saved on the profile. The creation
 * process is then finished, and the view navigates home, and on to the overview page if that was
 * the parent, before clearing the shared profile state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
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
    public class MachineProfileFeaturesPageViewModel : MachineProfileWithStepperViewModel
    {
        private readonly IMachineProfileService _machineProfileService;
        private readonly IMainThread _mainThread;

        public MachineProfileFeaturesPageViewModel(
            IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine, IMainThread mainThread)
            : base(AppResources.SelectFeatures, currentMachineProfileStateMachine, pageDialogService,
                navigationStackService, reportService)
        {
            _machineProfileService = machineProfileService;
            _mainThread = mainThread;
            // Loading is not awaited, so Items stays an empty list until the fetch completes; any
            // exception is passed to ReportUnhandledCrash rather than surfacing here.
            LoadFeatures().ReportUnhandledCrash();
        }

        public string NoFeaturesText => AppResources.NoFeaturesForYourSpreader;

        public override string NextButtonText => AppResources.CreateProfile;

        /// <summary>
        /// Always enabled, so a profile can be finished with no feature ticked; SaveFeatures then
        /// receives an empty list.
        /// </summary>
        public override bool IsNextButtonEnabled => true;

        /// <summary>
        /// Counts the fetched features rather than Items, because Items also holds the section
        /// header once loading is done.
        /// </summary>
        public bool AnyFeatureAvailable => _availableFeatures.Count > 0;

        private IReadOnlyList<MachineProfileListViewItem> _availableFeatures = new List<MachineProfileListViewItem>();

        public IList<ICellViewModel> Items { get; private set; } = new List<ICellViewModel>();

        private async Task LoadFeatures()
        {
            MachineProfile profile = CurrentMachineProfileStateMachine.GetCurrentProfile();
            IEnumerable<MachineProfileListViewItem> availableFeatures =
                await _machineProfileService.GetAvailableFeatures(profile).ConfigureAwait(false);

            // Materialised once, so GetFeature later searches the same list that produced the
            // checkboxes.
            _availableFeatures = availableFeatures.ToList();

            // Items is replaced rather than mutated, which is why a change notification for Items
            // is raised afterwards.
            Items = _availableFeatures.Select(CreateCheckboxViewModel).ToList();
            var sectionHeader = new SectionHeaderCellViewModel(AppResources.AvailableFeatures)
            {
                HasBottomSpacing = false,
                HasTopSpacing = true,
                HasDivider = true
            };
            Items.Insert(0, sectionHeader);

            // After ConfigureAwait(false) this code may be running on a background thread, so the
            // notifications are marshalled to the main thread.
            _mainThread.BeginInvokeOnMainThread(() =>
            {
                RaisePropertyChanged(nameof(Items));
                RaisePropertyChanged(nameof(AnyFeatureAvailable));
            });
        }

        private ICellViewModel CreateCheckboxViewModel(MachineProfileListViewItem feature)
        {
            var checkBox = new CheckboxViewModel(feature.Name)
            {
                IsSelected = feature.IsSelected,
                ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged)
            };
            // The checkbox passes itself as the command parameter, so the toggle handler knows
            // which view model to flip.
            checkBox.ToggledCommandParameter = checkBox;

            return checkBox;
        }

        private void OnCheckboxToggleChanged(ICheckboxViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // Selection lives only in the checkbox view models; the features are not updated until
            // Next is pressed.
            item.IsSelected = !item.IsSelected;
        }

        protected override async Task<string> HandleNextButtonClicked()
        {
            List<MachineProfileListViewItem> features = Items.OfType<ICheckboxViewModel>()
                .Where(i => i.IsSelected)
                .Select(GetFeature)
                .ToList();

            MachineProfile profile = CurrentMachineProfileStateMachine.GetCurrentProfile();
            profile = await _machineProfileService.SaveFeatures(profile, features);
            await _machineProfileService.FinishProfileCreationProcess(profile);

            // The parent is read before navigating away.
            string? navigationParent = NavigationParameterService.GetNavigationParent(parameters);

            await NavigateHome();

            // A missing parent yields false, and the match is case-sensitive, so
            // "machineoverviewpage" would not navigate to the overview.
            if (navigationParent?.Equals("MachineOverviewPage") ?? false)
            {
                await NavigateTo("MachineOverviewPage");
            }

            // Cleared only after the profile is saved and navigation has completed.
            CurrentMachineProfileStateMachine.Clear();

            return string.Empty; // We are already navigated. Return empty string to prevent navigation by prism.
        }

        private MachineProfileListViewItem GetFeature(ICheckboxViewModel checkBoxViewModel)
        {
            // Checkboxes were built from feature.Name, so they are matched back by name ignoring
            // case; if two names differ only in case, the earlier feature wins.
            return _availableFeatures.First(item =>
                string.Equals(item.Name, checkBoxViewModel.Title, StringComparison.OrdinalIgnoreCase));
        }
    }
}
