using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Helper;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.ViewModels.SettingsFolder
{
    /// <summary>
    /// Chooses the countries whose spread tables are used. The chosen country codes are kept in the
    /// user settings' CountryFilter; the supported countries come from the synchronised list.
    /// </summary>
    public class SpreadTableSettingsPageViewModel : BaseBackNavigationViewModel
    {
        private readonly ISpreadTableSupportedCountriesService _countriesService;
        private readonly IPropertyService _propertyService;
        /// <summary>
        /// The code is kept beside each cell because the cell holds only the display name, while
        /// CountryFilter stores codes.
        /// </summary>
        private List<(string Code, CheckboxViewModel Cell)> _countries = new List<(string, CheckboxViewModel)>();
        private bool _isLoading;
        private bool _isSearching;
        private string _searchString = string.Empty;

        public SpreadTableSettingsPageViewModel(IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService,
            ISpreadTableSupportedCountriesService countriesService,
            IPropertyService propertyService)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _countriesService = countriesService;
            _propertyService = propertyService;
            // A null text becomes empty, which lists every country not yet chosen.
            SearchCommand = new RelayCommand<string>(text => SearchString = text ?? string.Empty);
        }

        public override string PageTitle => AppResources.CountrySpreadTable;

        public int DebounceTime => 300;

        public ICommand SearchCommand { get; }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsSearching
        {
            get => _isSearching;
            set => SetProperty(ref _isSearching, value);
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                // Raises only on a real change. An empty search matches every title, since IndexOf
                // of an empty string is 0.
                if (SetProperty(ref _searchString, value ?? string.Empty))
                {
                    RaisePropertyChanged(nameof(AvailableCellsOrdered));
                }
            }
        }

        /// <summary>
        /// The chosen countries, by name.
        /// </summary>
        public IList<ICellViewModel> ActiveCellsOrdered =>
            _countries.Select(c => c.Cell).Where(c => c.IsSelected).OrderBy(c => c.Title).ToList<ICellViewModel>();

        /// <summary>
        /// The countries not chosen yet whose name contains the search text (case ignored).
        /// </summary>
        public IList<ICellViewModel> AvailableCellsOrdered =>
            _countries.Select(c => c.Cell).Where(c => !c.IsSelected && c.Title.IndexOf(SearchString, StringComparison.OrdinalIgnoreCase) >= 0)
                      .OrderBy(c => c.Title).ToList<ICellViewModel>();

        /// <summary>
        /// Load catches its own exceptions, so nothing escapes this async void.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await Load();
        }

        public async Task Load()
        {
            IsLoading = true;
            try
            {
                // No settings, or no filter, means no country starts selected.
                var selected = _propertyService.LoadUserSetting()?.CountryFilter ?? new List<string>();
                var countries = await _countriesService.GetCountries();
                // Distinct gives one cell per code even if the synchronised list repeats a
                // country.
                _countries = countries.Select(c => c.CountryCode).Distinct().Select(code =>
                    (code, new CheckboxViewModel(CountryCodeMap.GetCountryName(code))
                    {
                        IsSelected = selected.Contains(code)
                    })).ToList();
                // A tap selects or deselects the country, then the choice is stored.
                foreach (var (_, cell) in _countries)
                    cell.ToggledCommand = new AsyncRelayCommand(() => { cell.IsSelected = !cell.IsSelected; return StoreSelection(); });
                RaiseListsChanged();
            }
            catch (Exception ex)
            {
                // On failure the previous list stays, empty on first load. IsLoading is still
                // reset below.
                ReportService?.SendCrashReport(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task StoreSelection()
        {
            // Only CountryFilter is replaced; the other settings are written back as loaded. The
            // filter follows the country list's order, not the tap order.
            var setting = _propertyService.LoadUserSetting() ?? new UserSetting();
            setting.CountryFilter = _countries.Where(c => c.Cell.IsSelected).Select(c => c.Code).ToList();
            await _propertyService.StoreUserSetting(setting);
            // Raised after storing so the tapped cell moves between the active and the available
            // list.
            RaiseListsChanged();
        }

        private void RaiseListsChanged()
        {
            RaisePropertyChanged(nameof(ActiveCellsOrdered));
            RaisePropertyChanged(nameof(AvailableCellsOrdered));
        }
    }
}
