/*
 * Drives the machine-profile step where the user picks one or more working widths. The available
 * widths come from the machine-profile service and are shown as a header followed by checkboxes
 * sorted by value. The user can also type a custom width, which is validated against the available
 * range and then added and selected. On Next, the selected checkboxes are mapped back to their
 * model items by title, and the current profile's width list and max-width flag are written
 * through the state machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using Unit_Conversion;
using Xamarin.Forms;


namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class MachineProfileWorkingWidthPageViewModel : MachineProfileWithStepperViewModel
    {
        /// <summary>
        /// A single header instance is reused and inserted again at index 0 on every reorder.
        /// </summary>
        private readonly SectionHeaderCellViewModel _availableWorkingWidthHeaderViewModel;
        private readonly string _measurementUnitText;
        /// <summary>
        /// This model list is the source from which Items is rebuilt, and custom widths are
        /// appended to it so that they survive reordering.
        /// </summary>
        private readonly IList<MachineProfileListViewItem> _availableWorkingWidths;
        private bool _isCustomWidthLinkVisible;
        /// <summary>
        /// Items is replaced as a whole list by ReorderItems, not edited in place, apart from the
        /// temporary Add of a custom width.
        /// </summary>
        public IList<ICellViewModel> Items { get; private set; } = new List<ICellViewModel>();
        public string CreateOwnWorkingWidthText => AppResources.CreateOwnWorkingWidth;
        public ICommand CustomWidthButtonCommand { get; set; }
        public ITextFieldViewModel WorkingWidthViewModel { get; set; }

        public MachineProfileWorkingWidthPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService,
            IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine) 
            : base(AppResources.SelectWorkingWidth, currentMachineProfileStateMachine, pageDialogService, navigationStackService, reportService)
        {
            var machineProfile = CurrentMachineProfileStateMachine.GetCurrentProfile();
            _measurementUnitText = machineProfileService.GetSelectedMeasurementUnit(machineProfile);

            CustomWidthButtonCommand = new RelayCommand(ShowCustomWidthTextBox);
            // The custom-width field starts hidden and unfocused; ShowCustomWidthTextBox reveals
            // it.
            WorkingWidthViewModel = new TextFieldViewModel(keyboard: Keyboard.Numeric, returnType: ReturnType.Done, trailingText: _measurementUnitText)
            {
                IsVisible = false,
                Text = string.Empty,
                TextCompletedCommand = new RelayCommand(HandleCustomWorkingWidthTextComplete),
                IsFocused = false
            };

            _availableWorkingWidthHeaderViewModel = new SectionHeaderCellViewModel(title: AppResources.AvailableWorkingWidths)
            {
                HasDivider = true,
                HasBottomSpacing = false,
                HasTopSpacing = true
            };

            _availableWorkingWidths = machineProfileService.GetAvailableWorkingWidths(machineProfile);
            // The link to enter a custom width is offered only when more than two widths are
            // available.
            IsCustomWidthLinkVisible = _availableWorkingWidths.Count > 2;
            ReorderItems();
        }

        private ICellViewModel CreateCheckBoxViewModel(MachineProfileListViewItem workingWidth)
        {
            var radioViewModel = new CheckboxViewModel(workingWidth.Name)
            {
                IsSelected = workingWidth.IsSelected,
                ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged)
            };
            // The checkbox passes itself as the command parameter, so OnCheckboxToggleChanged
            // receives the instance that was toggled.
            radioViewModel.ToggledCommandParameter = radioViewModel;
            return radioViewModel;
        }

        protected override Task<string> HandleNextButtonClicked()
        {
            // Selected checkboxes are matched back to model items by title; a title with no match
            // gives null and is dropped.
            var selectedWorkingWidths = Items
                .OfType<ICheckboxViewModel>()
                .Where(item => item.IsSelected)
                .Select(GetWorkingWidth)
                .Where(w => w is not null)
                .ToList();
            var nextStepResult = CurrentMachineProfileStateMachine.NextStep((profile) =>
            {
                // A selected entry with a negative value turns on UseMaxWorkingWidth; if there is
                // none, a flag left over from before is cleared.
                if (selectedWorkingWidths.Any(x => x.Value < 0))
                    profile.UseMaxWorkingWidth = true;
                else 
                if (profile.UseMaxWorkingWidth)
                    profile.UseMaxWorkingWidth = false;
                
                // Only positive values are stored. For example, if the entries -1 and 12 are
                // selected, UseMaxWorkingWidth becomes true and workingWidths becomes [12].
                profile.workingWidths = selectedWorkingWidths.Where(ww => ww.Value > 0).Select(ww => ww.Value).ToList();
            });
            return Task.FromResult(nextStepResult);
        }

        private void ShowCustomWidthTextBox()
        {
            IsCustomWidthLinkVisible = false;
            WorkingWidthViewModel.IsVisible = true;
            WorkingWidthViewModel.IsFocused = true;
        }

        /// <summary>
        /// Blank input is ignored and leaves the field open. Valid input is selected, and is added
        /// first if no checkbox has the same title; the field is then cleared and hidden.
        /// </summary>
        private void HandleCustomWorkingWidthTextComplete()
        {
            var text = WorkingWidthViewModel.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            var error = ValidateCustomWorkingWidth(text);
            WorkingWidthViewModel.HasError = !string.IsNullOrWhiteSpace(error); 
            WorkingWidthViewModel.ErrorText = error;
            
            if (WorkingWidthViewModel.HasError) 
                return;
            
            var newWorkingWidthValue = double.Parse(text);
            // The title is built the same way as the existing names are compared, for example "15"
            // with unit "m" gives "15 m". A case-insensitive match reuses the existing checkbox
            // instead of adding a duplicate.
            var newWorkingWidthName = text + " "  + _measurementUnitText;
            var oldItem = Items.FirstOrDefault(w => string.Equals((w as ICheckboxAndRadioViewModel)?.Title, newWorkingWidthName, StringComparison.OrdinalIgnoreCase));

            if (oldItem is null)
            {
                var newModelItem = new MachineProfileListViewItem(newWorkingWidthName, newWorkingWidthValue, true);
                _availableWorkingWidths.Add(newModelItem);
                oldItem = CreateCheckBoxViewModel(newModelItem);
                Items.Add(oldItem);
            }

            if (oldItem is ICheckboxViewModel checkBox)
                checkBox.IsSelected = true;
            
            // ReorderItems rebuilds the checkboxes and copies IsSelected across by title, so the
            // selection set just above carries over to the new instance.
            ReorderItems();
            WorkingWidthViewModel.Text = string.Empty;
            IsCustomWidthLinkVisible = true;
            WorkingWidthViewModel.IsVisible = false;
        }

        private string ValidateCustomWorkingWidth(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            
            if (!double.TryParse(text, out var value))
                return AppResources.InsertedWorkingWidthIsNotValidNumber;

            // The minimum skips non-positive values so a negative max-width entry does not lower
            // the range. For example, with values -1, 12, 18 and 24, the range is 12 to 24, and
            // entering 30 returns the range message.
            var min = _availableWorkingWidths.Where(w => w.Value > 0).Min(w => w.Value);
            var max = _availableWorkingWidths.Max(w => w.Value);
            if (value > max || value < min)
                return string.Format(AppResources.InsertedWorkingWidthIsNotWithinAvailableRange, min, max, _measurementUnitText);

            return string.Empty;
        }

        /// <summary>
        /// The handler flips the selection itself. It then raises Items and IsNextButtonEnabled so
        /// that the Next button follows the change.
        /// </summary>
        private void OnCheckboxToggleChanged(ICheckboxViewModel item)
        {
            if (item is null)
                return;

            item.IsSelected = !item.IsSelected;
            RaisePropertyChanged(nameof(Items));
            RaisePropertyChanged(nameof(IsNextButtonEnabled));
        }

        private void ReorderItems()
        {
            // Sorting is done at the ViewModel level to prevent the list from being reordered when a check box is simply toggled,
            // which can create visual confusion for the user.
            
            var previousCheckBoxes = Items.OfType<ICheckboxViewModel>().ToList();
            // The checkboxes are recreated from the model in ascending order of value, so a
            // negative entry comes first; each one starts with its model's IsSelected value.
            Items = _availableWorkingWidths
                .OrderBy(ww => ww.Value)
                .Select(CreateCheckBoxViewModel).ToList();
            // Toggling does not update the model items, so the selection is restored from the
            // previous checkboxes by title. Without this, the user's choices would be lost on
            // every reorder.
            foreach (var checkBox in Items.OfType<ICheckboxViewModel>())
            {
                var previous = previousCheckBoxes.FirstOrDefault(p => string.Equals(p.Title, checkBox.Title, StringComparison.OrdinalIgnoreCase));
                if (previous is not null)
                    checkBox.IsSelected = previous.IsSelected;
            }
            
            //adding header
            Items.Insert(0, _availableWorkingWidthHeaderViewModel);
            
            RaisePropertyChanged(nameof(Items));
            RaisePropertyChanged(nameof(IsNextButtonEnabled));
        }

        /// <summary>
        /// The header and any other cell that is not a checkbox count as unselected.
        /// </summary>
        private static bool IsSelectedCell(ICellViewModel cellViewModel)
            => (cellViewModel as ICheckboxViewModel)?.IsSelected == true;

        /// <summary>
        /// Next is enabled as soon as at least one checkbox is selected.
        /// </summary>
        public override bool IsNextButtonEnabled => Items.Any(IsSelectedCell);
        
        public bool IsCustomWidthLinkVisible
        {
            get => _isCustomWidthLinkVisible;
            set => SetProperty(ref _isCustomWidthLinkVisible, value);
        }

        /// <summary>
        /// Returns the first model item whose name matches the title case-insensitively, or null if
        /// none does.
        /// </summary>
        private MachineProfileListViewItem GetWorkingWidth(ICheckboxViewModel checkBoxViewModel)
        {
            return _availableWorkingWidths.FirstOrDefault(w => string.Equals(w.Name, checkBoxViewModel.Title, StringComparison.OrdinalIgnoreCase));
        }
    }
}
