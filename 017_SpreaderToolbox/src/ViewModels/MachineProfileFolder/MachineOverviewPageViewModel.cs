using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    /// <summary>
    /// Shows the stored machine profiles as cards; choosing one makes it the current profile (the
    /// one the home page starts with) and returns home.
    /// </summary>
    public class MachineOverviewPageViewModel : BaseBackNavigationViewModel
    {
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IPropertyService _propertyService;
        private readonly IImageFactory _imageFactory;
        private IList<MachineProfileItemViewModel> _items = new List<MachineProfileItemViewModel>();
        private int _currentIndex;

        public MachineOverviewPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IReportService reportService, IMachineProfileRepository machineProfileRepository, IPropertyService propertyService,
            IImageFactory imageFactory)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _propertyService = propertyService;
            _imageFactory = imageFactory;
            MachineTappedCommand = new AsyncRelayCommand(SelectCurrentProfile);
        }

        public override string PageTitle => AppResources.MachineOverviewPagePageTitle;

        public ICommand MachineTappedCommand { get; }

        public bool IsAutoAnimationRunning { get; set; }

        public bool IsUserInteractionRunning { get; set; }

        public IList<MachineProfileItemViewModel> Items
        {
            get => _items;
            private set
            {
                SetProperty(ref _items, value);
                // Both values derive from Items, so they are refreshed whenever the list is
                // replaced.
                RaisePropertyChanged(nameof(itemCount));
                RaisePropertyChanged(nameof(IsSelectMachineProfileEnabled));
            }
        }

        public int itemCount => Items.Count;

        public int CurrentIndex
        {
            get => _currentIndex;
            // Negative indexes become 0; there is no upper bound here.
            set => SetProperty(ref _currentIndex, value < 0 ? 0 : value);
        }

        public bool IsSelectMachineProfileEnabled => Items.Count > 0;

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await LoadProfiles();
        }

        public async Task LoadProfiles()
        {
            var profiles = await _machineProfileRepository.GetMachineProfiles();
            // Every card is created unselected.
            Items = profiles.Select(p => new MachineProfileItemViewModel(p, false, _imageFactory)).ToList();

            // The current profile is shown first.
            var currentId = _propertyService.LoadProfiles();
            var index = Items.ToList().FindIndex(i => i.id == currentId);
            // A stored id that matches no profile, or none at all, shows the first card.
            CurrentIndex = index < 0 ? 0 : index;
        }

        private async Task SelectCurrentProfile()
        {
            // An index past the end, or an empty list, yields no id, and nothing is stored.
            var id = Items.ElementAtOrDefault(CurrentIndex)?.id;
            if (id == null)
            {
                return;
            }

            // The id is stored before going home, since the home page starts with the stored
            // profile.
            await _propertyService.StoreProfiles(id);
            await NavigateHome();
        }
    }
}
