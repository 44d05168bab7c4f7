using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    /// <summary>
    /// Shows the profile's spread discs split into chosen and offered lists; toggling moves a disc
    /// between them and leaving saves the chosen discs.
    /// </summary>
    public class EditSpreadDiscsPageViewModel : BaseEditChoicesPageViewModel<CustomDiscItem>
    {
        public string PageTitle => AppResources.SpreadDiscs;
        public Color ColorBackgroundLight => Colors.BackgroundLight;
        public string MySpreadDiscsText => AppResources.SpreadDiscs;
        public string AvailableSpreadDiscsText => AppResources.AvailableSpreadDiscs;
        public string NoDiscSelectedText => AppResources.SelectSpreadDisc;
        /// <summary>
        /// True when no disc is chosen, showing the "select a disc" hint.
        /// </summary>
        public bool IsSelectDiscLabelVisible => SelectedCheckboxItems.Count == 0;
        public ObservableCollection<ICellViewModel> SelectedCheckboxItems => ChosenItems;

        public EditSpreadDiscsPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository, IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine)
            : base(pageDialogService, navigationStackService, machineProfileRepository, reportService, machineProfileService, currentMachineProfileStateMachine)
        {
        }

        protected override string NameOf(CustomDiscItem disc) => disc.name;
        /// <summary>
        /// Discs are listed alphabetically by name in both lists.
        /// </summary>
        protected override object SortKeyOf(CustomDiscItem disc) => disc.name;
        protected override bool IsChosen(CustomDiscItem disc) => disc.isPicked;
        protected override void Toggle(CustomDiscItem disc) => disc.isPicked = !disc.isPicked;
        /// <summary>
        /// Reads the profile set in OnNavigatedTo.
        /// </summary>
        protected override async Task<List<CustomDiscItem>> LoadItems() => (await _machineProfileService.GetAvailableSpreaderDiscs(profile)).ToList();
        /// <summary>
        /// Replaces the profile's disc list with exactly the chosen discs, in load order.
        /// </summary>
        protected override void SaveChoices(List<CustomDiscItem> chosen) => profile.spreader.discs = chosen.Select(d => d.disc).ToList();

        protected override void OnChosenItemsChanged()
        {
            // The chosen list is a new collection after every rebuild, so its binding and the
            // empty hint are refreshed here.
            RaisePropertyChanged(nameof(SelectedCheckboxItems));
            RaisePropertyChanged(nameof(IsSelectDiscLabelVisible));
        }
    }
}
