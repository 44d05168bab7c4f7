/*
 * Backs the overview page of the current machine profile: each time navigation arrives here, it
 * reads the profile from the shared current-profile state and fills the machine name, serial
 * number and image. It then builds one tappable row per section, each with a one-line summary of
 * the section's values. Tapping a row navigates to the page named in that row. The edit pages save
 * the profile and set it back on the same state object, so the summaries are rebuilt from it on
 * the next arrival. Leaving by the arrow or the hardware back button clears that state before
 * navigating back.
 */
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Services.MachineProfileCreation;
using static SpreaderToolbox.Services.System.ImageFactory;
using Xamarin.Forms;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Resources;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Core.Services;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using System.Windows.Input;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class EditMachineOverviewPageViewModel : BaseViewModel
    {
        private readonly IImageFactory imageFactory;
        private readonly INavigationService navigationService;

        private readonly IMachineProfileService _machineProfileService;
        /// <summary>
        /// Source of the profile shown here; the edit pages set it after saving, and leaving this
        /// page clears it.
        /// </summary>
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;

        private ImageSource machineImageSource;
        private bool isMachineNumberVisible;
        /// <summary>
        /// Cached on every arrival so that GetProfileItemOptions can query the service and the
        /// bluetooth flag without reading the state again.
        /// </summary>
        private MachineProfile profile;
        private string machineNumberText;
        private string machineNameText;
        private ObservableCollection<ImageHeaderTextItem> profileOptions;

        public System.Windows.Input.ICommand LeftImageCommand { get; set; }
        public System.Windows.Input.ICommand RightImageCommand { get; set; }
        public ICommand ItemTappedCommand { get; set; }

        public Xamarin.Forms.ImageSource LeftImageSource
        {
            get
            {
                return Icons.ARROW_LEFT.ToIconFont();
            }
        }

        public ImageSource RightImageSource
        {
            get
            {
                return NamedResource.Icon("icon_menu_dots");
            }
        }

        public ImageSource ArrowImageSource
        {
            get
            {
                return Icons.ARROW_RIGHT.ToIconFont();
            }
        }

        public ImageSource MachineImageSource
        {
            get
            {
                return machineImageSource;
            }
            set
            {
                SetProperty(ref machineImageSource, value);
            }
        }

        public bool IsMachineNumberVisible
        {
            get
            {
                return isMachineNumberVisible;
            }
            set
            {
                SetProperty(ref isMachineNumberVisible, value);
            }
        }

        /// <summary>
        /// These three are plain properties without change notification; the first two are set once
        /// in the constructor, and MeasurementUnit is used below to build the width summary and to
        /// pick the width icon.
        /// </summary>
        public String PageTitle { get; set; }
        public String SettingsText { get; set; }
        public String MeasurementUnit { get; set; }
        public String MachineNumberText
        {
            get
            {
                return machineNumberText;
            }
            set
            {
                SetProperty(ref machineNumberText, value);
            }
        }
        public String MachineNameText
        {
            get
            {
                return machineNameText;
            }
            set
            {
                SetProperty(ref machineNameText, value);
            }
        }

        /// <summary>
        /// Replaced with a new collection on each arrival rather than edited in place; SetProperty
        /// raises the change so the bound list rebuilds.
        /// </summary>
        public ObservableCollection<ImageHeaderTextItem> ProfileOptions
        {
            get
            {
                return profileOptions;
            }
            set
            {
                SetProperty(ref profileOptions, value);
            }
        }

        public EditMachineOverviewPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IImageFactory imageFactory,
            IReportService reportService,
            INavigationService navigationService,
            IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine
            ) : base(
              pageDialogService,
              navigationStackService,
              reportService)
        {
            this.imageFactory = imageFactory;
            this.navigationService = navigationService;
            this._machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;

            // Only synchronous setup happens here; profile data is loaded in OnNavigatedTo because
            // it needs awaited service calls.
            InitializeLocales();
            InitializeCommands();
        }

        private void InitializeLocales()
        {
            SettingsText = AppResources.Settings.ToUpper();
            PageTitle = AppResources.MachineProfilePageTitle;
        }

        private void InitializeCommands()
        {
            // Arrow-back clears the current profile before leaving, the same path as the hardware
            // back button.
            LeftImageCommand = new AsyncRelayCommand(RemoveProfileAndNavigateBack);
            RightImageCommand = new AsyncRelayCommand(async () =>
            {
                await navigationService.NavigateAsync("ProfileMenuPopupPage");
            });

            // The generic command hands the tapped row to NavigateToEditPage, which uses the row's
            // NavigationRelativePath as the target.
            ItemTappedCommand = new AsyncRelayCommand<ImageHeaderTextItem>(NavigateToEditPage);
        }

        private async Task InitializeProfileData()
        {
            // The profile and its spreader are dereferenced below without null checks, so a
            // current profile must be set before this page is shown.
            profile = _currentMachineProfileStateMachine.GetCurrentProfile();
            MeasurementUnit = _machineProfileService.GetSelectedMeasurementUnit(profile);

            // Falls back to the machine type only when the name is null; an empty name is shown as
            // empty.
            MachineNameText = profile.spreader.name ?? profile.spreader.machineType;

            // The number line is filled and made visible only for a non-empty serial number;
            // otherwise both properties keep their previous values.
            if (!string.IsNullOrEmpty(profile.spreader.serialNumber))
            {
                MachineNumberText = $"{AppResources.MachineNumber} {profile.spreader?.serialNumber}";
                IsMachineNumberVisible = true;
            }

            MachineImageSource = imageFactory.GetImageSource(profile.spreader.machineType, ImageSize.IMGNORMAL);

            // Joins each disc's public name, or its name when that is null, with " | "; a null
            // disc yields null, which string.Join writes as an empty segment.
            var discs = string.Join(" | ", profile.spreader.discs.Select(x => (x?.publicName ?? x?.name)));

            // With UseMaxWorkingWidth true, widths [24, 28] and unit "m", this yields
            // "<MaximumAreaCoverage> m | 24 m | 28 m"; with the flag off it is "24 m | 28 m". The
            // trailing unit is always appended, so with the flag off and no widths the text is "
            // m".
            var widths = (profile.UseMaxWorkingWidth ?
                          $"{AppResources.MaximumAreaCoverage}{(profile.workingWidths.Any() ? $" {MeasurementUnit} | " : "")}" : "") +
                          $"{string.Join($" {MeasurementUnit} | ", profile.workingWidths)} {MeasurementUnit}";

            // Takes the name of the first boundary spread system marked as selected, or an empty
            // string when none is selected, which leaves that row's TextIsFilled false.
            var spreadSystem = (await _machineProfileService.GetBoundarySpreaderSystems(profile)).FirstOrDefault(b => b.IsSelected)?.Name ?? string.Empty;

            var features = string.Join(" | ", _machineProfileService.GetSelectedFeatures(profile));

            var notes = profile.description;

            ProfileOptions = await GetProfileItemOptions(discs, widths, spreadSystem, features, notes);
        }

        /// <summary>
        /// Builds the rows in a fixed order: discs, working width, boundary spread system, features
        /// (only if any exist), notes, and bluetooth (only if configured). TextIsFilled is true
        /// exactly when the row's summary is non-empty.
        /// </summary>
        private async Task<ObservableCollection<ImageHeaderTextItem>> GetProfileItemOptions(
            string discText,
            string workingWidthText,
            string boundaryText,
            string featuresText,
            string notesText)
        {
            var items = new ObservableCollection<ImageHeaderTextItem>();

            items.Add(new ImageHeaderTextItem()
            {
                NavigationRelativePath = "EditSpreadDiscsPage",
                Header = AppResources.SpreadDiscs,
                Text = discText,
                TextIsFilled = !string.IsNullOrEmpty(discText),
                Image = NamedResource.Icon("ic_spread_disc"),
            });

            // The working-width icon is the metre variant only when MeasurementUnit equals the
            // localized metre string; any other unit gets the other icon.
            items.Add(new ImageHeaderTextItem()
            {
                NavigationRelativePath = "EditWorkingWidthsPage",
                Header = AppResources.WorkingWidth,
                Text = workingWidthText,
                TextIsFilled = !string.IsNullOrEmpty(workingWidthText),
                Image = NamedResource.Icon(MeasurementUnit == AppResources.UnitMeter ? "ic_working_width_m" : "ic_working_width_m_ft"),
            });

            items.Add(new ImageHeaderTextItem()
            {
                NavigationRelativePath = "EditBoundarySpreadSystemPage",
                Header = AppResources.BoundarySpreadSystem,
                Text = boundaryText,
                TextIsFilled = !string.IsNullOrEmpty(boundaryText),
                Image = NamedResource.Icon("ic_edge_spread"),
            });

            // The features row appears only when the service reports at least one available
            // feature for this profile, even if none is selected.
            if ((await _machineProfileService.GetAvailableFeatures(profile)).Any())
            {
                items.Add(new ImageHeaderTextItem()
                {
                    NavigationRelativePath = "EditFeaturesPage",
                    Header = AppResources.Features,
                    Text = featuresText,
                    TextIsFilled = !string.IsNullOrEmpty(featuresText),
                    Image = NamedResource.Icon("ic_spreader"),
                });
            }

            items.Add(new ImageHeaderTextItem()
            {
                NavigationRelativePath = "EditNotePage",
                Header = AppResources.Notes,
                Text = notesText,
                TextIsFilled = !string.IsNullOrEmpty(notesText),
                Image = NamedResource.Icon("ic_notes"),
            });

            // The null-conditional chain treats a missing spreader or configuration as no
            // bluetooth; this row has no summary text, so TextIsFilled keeps its default.
            if (profile?.spreader?.configuration?.bluetooth == true)
            {
                items.Add(new ImageHeaderTextItem()
                {
                    NavigationRelativePath = "BluetoothPage",
                    Header = AppResources.BluetoothText,
                    Image = NamedResource.Icon("ic_bluetooth")
                });
            }

            return items;
        }

        private async Task NavigateToEditPage(ImageHeaderTextItem item)
        {
            // Rows without a navigation path, or a null item, are ignored.
            if (!string.IsNullOrEmpty(item?.NavigationRelativePath))
            {
                await NavigateTo(item.NavigationRelativePath);
            }
        }

        private async Task RemoveProfileAndNavigateBack()
        {
            // The shared profile is cleared first, so any page reached after going back finds no
            // current profile.
            _currentMachineProfileStateMachine.Clear();
            await NavigateBack();
        }

        public override async void OnBackButtonPressed()
        {
            await RemoveProfileAndNavigateBack();
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Profile data is awaited before the base handler runs, so the base handling sees the
            // properties already filled.
            await InitializeProfileData();
            base.OnNavigatedTo(parameters);
        }
    }
}
