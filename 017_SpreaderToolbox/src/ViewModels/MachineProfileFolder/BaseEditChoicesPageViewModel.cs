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
using SpreaderToolbox.Services.MachineProfileCreation;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    /// <summary>
    /// An edit page of the current profile showing its items split into chosen and offered checkbox
    /// lists, each sorted; toggling moves an item between them and leaving saves the chosen ones.
    /// </summary>
    public abstract class BaseEditChoicesPageViewModel<TItem> : BaseViewModel
    {
        protected readonly IMachineProfileRepository _machineProfileRepository;
        protected readonly IMachineProfileService _machineProfileService;
        protected readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;
        protected Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineProfile profile;
        protected List<TItem> _items = new List<TItem>();
        private ObservableCollection<ICellViewModel> availableCheckboxItems = new ObservableCollection<ICellViewModel>();

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");
        public ICommand LeftImageCommand { get; }
        public ObservableCollection<ICellViewModel> AvailableCheckboxItems { get => availableCheckboxItems; set => SetProperty(ref availableCheckboxItems, value); }
        protected ObservableCollection<ICellViewModel> ChosenItems { get; private set; } = new ObservableCollection<ICellViewModel>();

        protected BaseEditChoicesPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository, IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            LeftImageCommand = new AsyncRelayCommand(SaveChangesAndNavigateBack);
        }

        /// <summary>
        /// Also the lookup key when a checkbox is toggled. Names are matched ignoring case, so they
        /// must be unique ignoring case.
        /// </summary>
        protected abstract string NameOf(TItem item);
        /// <summary>
        /// Both lists are sorted with the default comparer, so all keys must be mutually comparable
        /// or ordering throws.
        /// </summary>
        protected abstract object SortKeyOf(TItem item);
        protected abstract bool IsChosen(TItem item);
        protected abstract void Toggle(TItem item);
        protected abstract Task<List<TItem>> LoadItems();
        /// <summary>Writes the chosen items to the profile before it is saved.</summary>
        protected abstract void SaveChoices(List<TItem> chosen);
        /// <summary>Announces the page's own names for the chosen list and its empty hint.</summary>
        protected abstract void OnChosenItemsChanged();

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            profile = _currentMachineProfileStateMachine.GetCurrentProfile();
            // The profile must be set first because the implementations load their items from it.
            _items = await LoadItems();
            ResolveItemChange();
        }

        /// <summary>
        /// Rebuilds both lists from the model items.
        /// </summary>
        protected void ResolveItemChange()
        {
            // Both collections are replaced, and ChosenItems raises no change itself, so
            // OnChosenItemsChanged must announce it.
            ChosenItems = new ObservableCollection<ICellViewModel>(_items.Where(IsChosen).OrderBy(SortKeyOf).Select(CreateCheckbox));
            AvailableCheckboxItems = new ObservableCollection<ICellViewModel>(_items.Where(i => !IsChosen(i)).OrderBy(SortKeyOf).Select(CreateCheckbox));
            OnChosenItemsChanged();
        }

        private ICellViewModel CreateCheckbox(TItem item)
        {
            var checkbox = new CheckboxViewModel(NameOf(item))
            {
                IsSelected = IsChosen(item),
                ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged)
            };
            // The checkbox passes itself, so the handler can find its item by title.
            checkbox.ToggledCommandParameter = checkbox;
            return checkbox;
        }

        private void OnCheckboxToggleChanged(ICheckboxViewModel checkbox)
        {
            // The first item whose name equals the title ignoring case is toggled. An unknown
            // title changes nothing.
            var item = _items.FirstOrDefault(i => string.Equals(NameOf(i), checkbox?.Title, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                return;
            }
            Toggle(item);
            ResolveItemChange();
        }

        private async Task SaveChangesAndNavigateBack()
        {
            // The chosen set comes from the model items, not from the checkbox states.
            SaveChoices(_items.Where(IsChosen).ToList());
            // The profile is written to storage before it becomes the current one and before
            // navigating back.
            await _machineProfileRepository.UpdateProfile(profile);
            _currentMachineProfileStateMachine.SetProfile(profile);
            await NavigateBack();
        }

        /// <summary>
        /// The hardware back button saves too, so no exit loses changes.
        /// </summary>
        public override async void OnBackButtonPressed() => await SaveChangesAndNavigateBack();
    }
}
