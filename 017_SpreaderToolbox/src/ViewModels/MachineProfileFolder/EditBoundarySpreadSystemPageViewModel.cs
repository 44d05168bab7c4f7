/*
 * Lets the user pick one boundary spread system for the current machine profile and saves that
 * choice on the way back. OnNavigatedTo reads the profile from the state machine, loads its
 * options from the profile service, and turns them into radio cells. The chosen option is tracked
 * only by name in BoundarySpreadSystem. Both the left arrow and the hardware back button save in
 * the same order: the service applies the choice, the repository stores the profile, the state
 * machine is handed the result, and then the page navigates back. Saving relies on profile and
 * BoundarySpreadSystems, which are set only once navigation onto the page has finished loading.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class EditBoundarySpreadSystemPageViewModel : BaseViewModel
    {
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IMachineProfileService _machineProfileService;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;
        /// <summary>
        /// The profile is held as the fully qualified type and is replaced by whatever the save
        /// step returns.
        /// </summary>
        private Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineProfile profile;
        private string boundarySpreadSystem;
        private ObservableCollection<MachineProfileListViewItem> boundarySpreadSystems;
        private ObservableCollection<ICellViewModel> radioItems;

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");
        public string PageTitle { get; set; }
        public string MyBoundarySpreadSystemText { get; set; }
        public ICommand LeftImageCommand { get; set; }
        public string BoundarySpreadSystem { get => boundarySpreadSystem; set => SetProperty(ref boundarySpreadSystem, value); }
        public ObservableCollection<MachineProfileListViewItem> BoundarySpreadSystems { get => boundarySpreadSystems; set => SetProperty(ref boundarySpreadSystems, value); }
        public ObservableCollection<ICellViewModel> RadioItems { get => radioItems; set => SetProperty(ref radioItems, value); }

        public EditBoundarySpreadSystemPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository, IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            InitializeLocales();
            InitializeCommands();
        }

        void InitializeLocales()
        {
            PageTitle = AppResources.BoundarySpreadSystem;
            MyBoundarySpreadSystemText = AppResources.MyBoundarySpreadSystem;
        }

        void InitializeCommands()
        {
            LeftImageCommand = new AsyncRelayCommand(SaveAndNavigateBack);
        }
        /// <summary>
        /// The profile is read here and not in the constructor, so each visit to the page uses the
        /// state machine's profile as it is at that time.
        /// </summary>
        async Task InitializeVariables()
        {
            profile = _currentMachineProfileStateMachine.GetCurrentProfile();
            var bs = await _machineProfileService.GetBoundarySpreaderSystems(profile);
            BoundarySpreadSystems = new ObservableCollection<MachineProfileListViewItem>(bs);
        }

        /// <summary>
        /// Builds one radio cell per loaded option and seeds BoundarySpreadSystem from the option
        /// the service marks as selected. If more than one is marked, the last one in list order
        /// wins. If none is marked, the name stays at its previous value.
        /// </summary>
        void InitializeViewModels()
        {
            ObservableCollection<ICellViewModel> viewModels = new ObservableCollection<ICellViewModel>();

            foreach (var boundarySpreadSystem in BoundarySpreadSystems)
            {
                viewModels.Add(new RadioViewModel(boundarySpreadSystem.Name)
                {
                    IsSelected = boundarySpreadSystem.IsSelected,
                    ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged)
                });
                if (boundarySpreadSystem.IsSelected)
                {
                    BoundarySpreadSystem = boundarySpreadSystem.Name;
                }
            }

            RadioItems = viewModels;
        }

        /// <summary>
        /// This is async void, so the save and the navigation run without the caller waiting for
        /// them.
        /// </summary>
        public override async void OnBackButtonPressed() => await SaveAndNavigateBack();

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Cells can only be built after the list is loaded, so the order of these two steps
            // matters.
            await InitializeVariables();
            InitializeViewModels();
        }

        async Task SaveAndNavigateBack()
        {
            // The choice is mapped back to its item by name, and the first match is used. If no
            // item has that name, FirstOrDefault passes null to the service.
            profile = await _machineProfileService.SaveBoundarySpreaderSystem(profile, BoundarySpreadSystems.FirstOrDefault(bs => bs.Name == BoundarySpreadSystem));
            // The repository is updated with the profile the service returned, not the one held
            // before, so any changes the service made are stored.
            await _machineProfileRepository.UpdateProfile(profile);
            _currentMachineProfileStateMachine.SetProfile(profile);
            await NavigateBack();
        }

        /// <summary>
        /// Enforces a single selection. Every radio cell is cleared except the one that was
        /// toggled, and its Title becomes the new BoundarySpreadSystem. For example, with cells A,
        /// B and C where B is selected, toggling C leaves only C selected and sets the name to C.
        /// </summary>
        void OnRadioToggleChanged(IRadioViewModel item)
        {
            foreach (IRadioViewModel viewModel in RadioItems.OfType<IRadioViewModel>())
            {
                viewModel.IsSelected = Equals(viewModel, item);
                if (viewModel.IsSelected) BoundarySpreadSystem = viewModel.Title;
            }
        }
    }

}
