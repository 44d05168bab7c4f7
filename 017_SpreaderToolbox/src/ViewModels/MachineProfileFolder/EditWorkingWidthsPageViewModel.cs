using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels;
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
    public class EditWorkingWidthsPageViewModel : BaseEditChoicesPageViewModel<MachineProfileListViewItem>
    {
        private string _measurementUnitText = string.Empty;
        private bool isCustomWidthLinkVisible = true;

        public string PageTitle => AppResources.WorkingWidth;
        public ICommand CustomWidthButtonCommand { get; }
        public string MyWorkingWidthsText => AppResources.WorkingWidth;
        public string AvailableWorkingWidthsText => AppResources.AvailableWorkingWidths;
        public string SelectAtLeastOneWorkingWidthText => AppResources.SelectWorkingWidth;
        public string AddCustomWorkingWidthText => AppResources.CreateOwnWorkingWidth;
        public TextFieldViewModel WorkingWidthViewModel { get; }

        public ObservableCollection<ICellViewModel> MyCheckboxItems => ChosenItems;
        public bool IsSelectWorkingWidthLabelVisible => MyCheckboxItems.Count == 0;
        public bool IsCustomWidthLinkVisible { get => isCustomWidthLinkVisible; set => SetProperty(ref isCustomWidthLinkVisible, value); }

        public EditWorkingWidthsPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository, IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine)
            : base(pageDialogService, navigationStackService, machineProfileRepository, reportService, machineProfileService, currentMachineProfileStateMachine)
        {
            CustomWidthButtonCommand = new RelayCommand(ShowCustomWidthTextBox);
            // The profile is read here only for its measurement unit; OnNavigatedTo reads it again
            // before loading.
            profile = currentMachineProfileStateMachine.GetCurrentProfile();
            _measurementUnitText = machineProfileService.GetSelectedMeasurementUnit(profile);
            WorkingWidthViewModel = new TextFieldViewModel(keyboard: Keyboard.Numeric, returnType: ReturnType.Done, trailingText: _measurementUnitText)
            {
                IsVisible = false,
                Text = string.Empty,
                TextCompletedCommand = new RelayCommand(AddCustomWorkingWidth)
            };
        }

        protected override string NameOf(MachineProfileListViewItem width) => width.Name;
        /// <summary>
        /// Sorted by numeric value, so a negative (maximum width) entry comes first.
        /// </summary>
        protected override object SortKeyOf(MachineProfileListViewItem width) => width.Value;
        protected override bool IsChosen(MachineProfileListViewItem width) => width.IsSelected;
        protected override void Toggle(MachineProfileListViewItem width) => width.IsSelected = !width.IsSelected;

        protected override Task<List<MachineProfileListViewItem>> LoadItems()
        {
            var workingWidths = _machineProfileService.GetAvailableWorkingWidths(profile).ToList();
            // A width stored in the profile but no longer offered by its discs is kept as chosen.
            foreach (var width in profile.workingWidths ?? new List<double>())
            {
                // Matched by exact value, so 24 and 24.0001 count as different widths.
                if (!workingWidths.Any(w => w.Value == width))
                {
                    // Named value plus unit, e.g. 24 with unit "m" gives "24 m".
                    workingWidths.Add(new MachineProfileListViewItem(width + " " + _measurementUnitText, width, true));
                }
            }
            return Task.FromResult(workingWidths);
        }

        protected override void OnChosenItemsChanged()
        {
            RaisePropertyChanged(nameof(MyCheckboxItems));
            RaisePropertyChanged(nameof(IsSelectWorkingWidthLabelVisible));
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

            // Only positive widths set the allowed range; the negative maximum-width entry is left
            // out. With 12, 18 and 24 offered, 12 to 24 is accepted and 30 is rejected. With no
            // positive widths any number is accepted.
            var offered = _items.Where(w => w.Value > 0).ToList();
            string error = string.Empty;
            // Parsed with the current culture.
            if (!double.TryParse(text, out var value))
            {
                error = AppResources.InsertedWorkingWidthIsNotValidNumber;
            }
            else if (offered.Count > 0 && (value < offered.Min(w => w.Value) || value > offered.Max(w => w.Value)))
            {
                error = string.Format(AppResources.InsertedWorkingWidthIsNotWithinAvailableRange, offered.Min(w => w.Value), offered.Max(w => w.Value), _measurementUnitText);
            }
            // A valid entry also clears an earlier error.
            WorkingWidthViewModel.HasError = !string.IsNullOrEmpty(error);
            WorkingWidthViewModel.ErrorText = error;
            if (WorkingWidthViewModel.HasError)
            {
                return;
            }

            // The name is built from the text as typed, so "24" matches an existing "24 m" but
            // "24.0" becomes a new item.
            var name = text + " " + _measurementUnitText;
            var existing = _items.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing == null)
            {
                // A new width is added already chosen; an existing one is only set as chosen.
                _items.Add(new MachineProfileListViewItem(name, value, true));
            }
            else
            {
                existing.IsSelected = true;
            }

            // The field is emptied and hidden, and the link shown again, before the lists are
            // rebuilt.
            WorkingWidthViewModel.Text = string.Empty;
            WorkingWidthViewModel.IsVisible = false;
            IsCustomWidthLinkVisible = true;
            ResolveItemChange();
        }

        /// <summary>
        /// As in the wizard, a negative value stands for the maximum working width: it only sets
        /// UseMaxWorkingWidth; positive values are stored as the working widths.
        /// </summary>
        protected override void SaveChoices(List<MachineProfileListViewItem> chosen)
        {
            // Any chosen negative value sets UseMaxWorkingWidth. A value of zero sets neither this
            // nor a stored width.
            profile.UseMaxWorkingWidth = chosen.Any(w => w.Value < 0);
            // Stored ascending, e.g. chosen 24 and 12 give [12, 24].
            profile.workingWidths = chosen.Where(w => w.Value > 0).Select(w => w.Value).OrderBy(v => v).ToList();
        }
    }
}
