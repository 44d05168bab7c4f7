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
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    /// <summary>
    /// Shows the profile's working widths split into chosen ("my") and offered ("available")
    /// lists; a width inside the offered range can be added by hand. Leaving saves the chosen set.
    /// </summary>
    public class EditWorkingWidthsPageViewModel : BaseViewModel
    {
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;
        private readonly IMachineProfileService _machineProfileService;
        private Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineProfile profile;
        private List<MachineProfileListViewItem> _workingWidths = new List<MachineProfileListViewItem>();
        private string _measurementUnitText = string.Empty;
        private ObservableCollection<ICellViewModel> myCheckboxItems = new ObservableCollection<ICellViewModel>();
        private ObservableCollection<ICellViewModel> availableCheckboxItems = new ObservableCollection<ICellViewModel>();
        private bool isCustomWidthLinkVisible = true;

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");
        public string PageTitle => AppResources.WorkingWidth;
        public ICommand LeftImageCommand { get; }
        public ICommand CustomWidthButtonCommand { get; }
        public string MyWorkingWidthsText => AppResources.WorkingWidth;
        public string AvailableWorkingWidthsText => AppResources.AvailableWorkingWidths;
        public string SelectAtLeastOneWorkingWidthText => AppResources.SelectWorkingWidth;
        public string AddCustomWorkingWidthText => AppResources.CreateOwnWorkingWidth;
        public TextFieldViewModel WorkingWidthViewModel { get; }

        public ObservableCollection<ICellViewModel> MyCheckboxItems { get => myCheckboxItems; set => SetProperty(ref myCheckboxItems, value); }
        public ObservableCollection<ICellViewModel> AvailableCheckboxItems { get => availableCheckboxItems; set => SetProperty(ref availableCheckboxItems, value); }
        public bool IsSelectWorkingWidthLabelVisible => MyCheckboxItems.Count == 0;
        public bool IsCustomWidthLinkVisible { get => isCustomWidthLinkVisible; set => SetProperty(ref isCustomWidthLinkVisible, value); }

        public EditWorkingWidthsPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository, IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            LeftImageCommand = new AsyncRelayCommand(SaveChangesAndNavigateBack);
            CustomWidthButtonCommand = new RelayCommand(ShowCustomWidthTextBox);
            profile = currentMachineProfileStateMachine.GetCurrentProfile();
            _measurementUnitText = machineProfileService.GetSelectedMeasurementUnit(profile);
            WorkingWidthViewModel = new TextFieldViewModel(keyboard: Keyboard.Numeric, returnType: ReturnType.Done, trailingText: _measurementUnitText)
            {
                IsVisible = false,
                Text = string.Empty,
                TextCompletedCommand = new RelayCommand(AddCustomWorkingWidth)
            };
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            profile = _currentMachineProfileStateMachine.GetCurrentProfile();
            _workingWidths = _machineProfileService.GetAvailableWorkingWidths(profile).ToList();
            // A width stored in the profile but no longer offered by its discs is kept as chosen.
            foreach (var width in profile.workingWidths ?? new List<double>())
            {
                if (!_workingWidths.Any(w => w.Value == width))
                {
                    _workingWidths.Add(new MachineProfileListViewItem(width + " " + _measurementUnitText, width, true));
                }
            }
            ResolveItemChange();
        }

        /// <summary>
        /// Rebuilds both lists from the model items, each sorted by value.
        /// </summary>
        private void ResolveItemChange()
        {
            MyCheckboxItems = new ObservableCollection<ICellViewModel>(_workingWidths.Where(w => w.IsSelected).OrderBy(w => w.Value).Select(CreateCheckbox));
            AvailableCheckboxItems = new ObservableCollection<ICellViewModel>(_workingWidths.Where(w => !w.IsSelected).OrderBy(w => w.Value).Select(CreateCheckbox));
            RaisePropertyChanged(nameof(IsSelectWorkingWidthLabelVisible));
        }

        private ICellViewModel CreateCheckbox(MachineProfileListViewItem width)
        {
            var checkbox = new CheckboxViewModel(width.Name)
            {
                IsSelected = width.IsSelected,
                ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged)
            };
            checkbox.ToggledCommandParameter = checkbox;
            return checkbox;
        }

        private void OnCheckboxToggleChanged(ICheckboxViewModel item)
        {
            var width = _workingWidths.FirstOrDefault(w => string.Equals(w.Name, item?.Title, StringComparison.OrdinalIgnoreCase));
            if (width == null)
            {
                return;
            }
            width.IsSelected = !width.IsSelected;
            ResolveItemChange();
        }

        private void ShowCustomWidthTextBox()
        {
            IsCustomWidthLinkVisible = false;
            WorkingWidthViewModel.IsVisible = true;
            WorkingWidthViewModel.IsFocused = true;
        }

        private void AddCustomWorkingWidth()
        {
            var text = WorkingWidthViewModel.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            var offered = _workingWidths.Where(w => w.Value > 0).ToList();
            string error = string.Empty;
            if (!double.TryParse(text, out var value))
            {
                error = AppResources.InsertedWorkingWidthIsNotValidNumber;
            }
            else if (offered.Count > 0 && (value < offered.Min(w => w.Value) || value > offered.Max(w => w.Value)))
            {
                error = string.Format(AppResources.InsertedWorkingWidthIsNotWithinAvailableRange, offered.Min(w => w.Value), offered.Max(w => w.Value), _measurementUnitText);
            }
            WorkingWidthViewModel.HasError = !string.IsNullOrEmpty(error);
            WorkingWidthViewModel.ErrorText = error;
            if (WorkingWidthViewModel.HasError)
            {
                return;
            }

            var name = text + " " + _measurementUnitText;
            var existing = _workingWidths.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing == null)
            {
                _workingWidths.Add(new MachineProfileListViewItem(name, value, true));
            }
            else
            {
                existing.IsSelected = true;
            }

            WorkingWidthViewModel.Text = string.Empty;
            WorkingWidthViewModel.IsVisible = false;
            IsCustomWidthLinkVisible = true;
            ResolveItemChange();
        }

        /// <summary>
        /// As in the wizard, a negative value stands for the maximum working width: it only sets
        /// UseMaxWorkingWidth; positive values are stored as the working widths.
        /// </summary>
        private async Task SaveChangesAndNavigateBack()
        {
            var chosen = _workingWidths.Where(w => w.IsSelected).ToList();
            profile.UseMaxWorkingWidth = chosen.Any(w => w.Value < 0);
            profile.workingWidths = chosen.Where(w => w.Value > 0).Select(w => w.Value).OrderBy(v => v).ToList();
            await _machineProfileRepository.UpdateProfile(profile);
            _currentMachineProfileStateMachine.SetProfile(profile);
            await NavigateBack();
        }

        public override async void OnBackButtonPressed() => await SaveChangesAndNavigateBack();
    }
}
