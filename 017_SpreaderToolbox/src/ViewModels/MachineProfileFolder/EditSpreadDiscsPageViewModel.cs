using System;
using System.Collections.Generic;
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
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    /// <summary>
    /// Shows the profile's spread discs split into chosen and offered lists; toggling moves a disc
    /// between them and leaving saves the chosen discs.
    /// </summary>
    public class EditSpreadDiscsPageViewModel : BaseViewModel
    {
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IMachineProfileService _machineProfileService;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;
        private Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineProfile profile;
        private List<CustomDiscItem> _discs = new List<CustomDiscItem>();
        private ObservableCollection<ICellViewModel> selectedCheckboxItems = new ObservableCollection<ICellViewModel>();
        private ObservableCollection<ICellViewModel> availableCheckboxItems = new ObservableCollection<ICellViewModel>();

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");
        public string PageTitle => AppResources.SpreadDiscs;
        public ICommand LeftImageCommand { get; }
        public Color ColorBackgroundLight => Colors.BackgroundLight;
        public string MySpreadDiscsText => AppResources.SpreadDiscs;
        public string AvailableSpreadDiscsText => AppResources.AvailableSpreadDiscs;
        public string NoDiscSelectedText => AppResources.SelectSpreadDisc;
        public bool IsSelectDiscLabelVisible => SelectedCheckboxItems.Count == 0;

        public ObservableCollection<ICellViewModel> SelectedCheckboxItems { get => selectedCheckboxItems; set => SetProperty(ref selectedCheckboxItems, value); }
        public ObservableCollection<ICellViewModel> AvailableCheckboxItems { get => availableCheckboxItems; set => SetProperty(ref availableCheckboxItems, value); }

        public EditSpreadDiscsPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository, IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            LeftImageCommand = new AsyncRelayCommand(SaveChangesAndNavigateBack);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            profile = _currentMachineProfileStateMachine.GetCurrentProfile();
            _discs = (await _machineProfileService.GetAvailableSpreaderDiscs(profile)).ToList();
            ResolveItemChange();
        }

        private void ResolveItemChange()
        {
            SelectedCheckboxItems = new ObservableCollection<ICellViewModel>(_discs.Where(d => d.isPicked).OrderBy(d => d.name).Select(CreateCheckbox));
            AvailableCheckboxItems = new ObservableCollection<ICellViewModel>(_discs.Where(d => !d.isPicked).OrderBy(d => d.name).Select(CreateCheckbox));
            RaisePropertyChanged(nameof(IsSelectDiscLabelVisible));
        }

        private ICellViewModel CreateCheckbox(CustomDiscItem disc)
        {
            var checkbox = new CheckboxViewModel(disc.name)
            {
                IsSelected = disc.isPicked,
                ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged)
            };
            checkbox.ToggledCommandParameter = checkbox;
            return checkbox;
        }

        private void OnCheckboxToggleChanged(ICheckboxViewModel item)
        {
            var disc = _discs.FirstOrDefault(d => string.Equals(d.name, item?.Title, StringComparison.OrdinalIgnoreCase));
            if (disc == null)
            {
                return;
            }
            disc.isPicked = !disc.isPicked;
            ResolveItemChange();
        }

        private async Task SaveChangesAndNavigateBack()
        {
            profile.spreader.discs = _discs.Where(d => d.isPicked).Select(d => d.disc).ToList();
            await _machineProfileRepository.UpdateProfile(profile);
            _currentMachineProfileStateMachine.SetProfile(profile);
            await NavigateBack();
        }

        public override async void OnBackButtonPressed() => await SaveChangesAndNavigateBack();
    }
}
