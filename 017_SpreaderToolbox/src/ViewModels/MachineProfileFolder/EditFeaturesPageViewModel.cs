/*
 * Edits which features a machine profile has, shown as two checkbox lists: selected features and
 * available ones. AllFeatures is the single master list. Toggling a checkbox flips the matching
 * item's IsSelected there and then rebuilds both lists and their cells, so the item moves to the
 * other section. OnNavigatedTo loads the master list from the profile service. Saving with the
 * left arrow or the back button sends only the selected features to the service, stores the
 * returned profile in the repository, hands it to the state machine and navigates back.
 */
using System.Collections.ObjectModel;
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
using System.Linq;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class EditFeaturesPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The profile is captured once, in the constructor, so it is the profile that was current
        /// when this view model was created.
        /// </summary>
        private Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineProfile profile;
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IMachineProfileService _machineProfileService;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;
        private ObservableCollection<MachineProfileListViewItem> myFeatures;
        private ObservableCollection<MachineProfileListViewItem> availableFeatures;
        private ObservableCollection<ICellViewModel> myCheckboxItems;
        private ObservableCollection<ICellViewModel> availableCheckboxItems;

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");
        public string PageTitle { get; set; }
        public ICommand LeftImageCommand { get; set; }
        public string MyFeaturesText { get; set; }
        public string AvailableFeaturesText { get; set; }
        /// <summary>
        /// This is a plain auto-property with no change notification. The view binds to the lists
        /// derived from it.
        /// </summary>
        public ObservableCollection<MachineProfileListViewItem> AllFeatures { get; set; }
        public ObservableCollection<MachineProfileListViewItem> MyFeatures { get => myFeatures; set => SetProperty(ref myFeatures, value); }
        public ObservableCollection<MachineProfileListViewItem> AvailableFeatures { get => availableFeatures; set => SetProperty(ref availableFeatures, value); }
        
        public ObservableCollection<ICellViewModel> MyCheckboxItems { get => myCheckboxItems; set => SetProperty(ref myCheckboxItems, value); }
        public ObservableCollection<ICellViewModel> AvailableCheckboxItems { get => availableCheckboxItems; set => SetProperty(ref availableCheckboxItems, value); }

        public EditFeaturesPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository, IReportService reportService, IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;

            profile = currentMachineProfileStateMachine.GetCurrentProfile();

            InitializeLocales();
            InitializeCommands();
        }

        void InitializeLocales()
        {
            PageTitle = AppResources.Features;
            MyFeaturesText = AppResources.MyFeatures;
            AvailableFeaturesText = AppResources.AvailableFeatures;
        }

        void InitializeCommands()
        {
            LeftImageCommand = new AsyncRelayCommand(SaveChangesAndNavigateBack);
        }

        /// <summary>
        /// Both lists are rebuilt from AllFeatures and sorted by Value. For example, with A
        /// (selected, Value 2), B (not selected, 1) and C (selected, 1), MyFeatures becomes C, A
        /// and AvailableFeatures becomes B. New collections are assigned instead of edited in
        /// place, so SetProperty raises change notifications and the views rebind.
        /// </summary>
        void ResolveItemChange()
        {
            MyFeatures = new ObservableCollection<MachineProfileListViewItem>(AllFeatures.Where(d => d.IsSelected).OrderBy(d => d.Value));
            AvailableFeatures = new ObservableCollection<MachineProfileListViewItem>(AllFeatures.Where(d => !d.IsSelected).OrderBy(d => d.Value));

            ObservableCollection<ICellViewModel> myItems = new ObservableCollection<ICellViewModel>();
            foreach (MachineProfileListViewItem feature in MyFeatures)
            {
                var checkbox = new CheckboxViewModel(feature.Name)
                {
                    IsSelected = feature.IsSelected,
                    ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged),
                };
                // Each checkbox passes itself as the command parameter, so the handler receives
                // the cell that was toggled and can read its Title.
                checkbox.ToggledCommandParameter = checkbox;
                myItems.Add(checkbox);
            }

            ObservableCollection<ICellViewModel> availableItems = new ObservableCollection<ICellViewModel>();
            foreach (MachineProfileListViewItem feature in AvailableFeatures)
            {
                var checkbox = new CheckboxViewModel(feature.Name)
                {
                    IsSelected = feature.IsSelected,
                    ToggledCommand = new RelayCommand<ICheckboxViewModel>(OnCheckboxToggleChanged),
                };
                checkbox.ToggledCommandParameter = checkbox;
                availableItems.Add(checkbox);
            }

            MyCheckboxItems = myItems;
            AvailableCheckboxItems = availableItems;
        }

        /// <summary>
        /// Finds the feature by matching its display name to the checkbox Title and uses the first
        /// match. It flips the feature's stored flag instead of reading the checkbox state, so the
        /// master list alone decides the selection.
        /// </summary>
        void OnCheckboxToggleChanged(ICheckboxViewModel item)
        {
            var feature = AllFeatures.Where(f => f.Name.Equals(item.Title)).FirstOrDefault();
            feature.IsSelected = !feature.IsSelected;
            // The rebuild replaces every checkbox cell, including the one just toggled, which now
            // shows up in the other section.
            ResolveItemChange();
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Features are loaded for the profile captured at construction, and the lists are
            // built only after the service call finishes.
            var features = await _machineProfileService.GetAvailableFeatures(profile);
            AllFeatures = new ObservableCollection<MachineProfileListViewItem>(features);
            ResolveItemChange();
        }

        async Task SaveChangesAndNavigateBack()
        {
            // MyFeatures stays null until the first rebuild has run. Leaving before the features
            // load therefore navigates back without saving anything.
            if (MyFeatures == null)
            {
                await NavigateBack();
                return;
            }
            // Only the selected features are passed to the service. The service then returns the
            // profile that is stored and made current.
            profile = await _machineProfileService.SaveFeatures(profile, MyFeatures.ToList());
            await _machineProfileRepository.UpdateProfile(profile);
            _currentMachineProfileStateMachine.SetProfile(profile);
            await NavigateBack();
        }

        /// <summary>
        /// This is async void, like the other back handler, so the save runs without the caller
        /// waiting for it.
        /// </summary>
        public override async void OnBackButtonPressed() => await SaveChangesAndNavigateBack();
    }
}
