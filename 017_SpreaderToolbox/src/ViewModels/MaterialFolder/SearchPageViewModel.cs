/*
 * Drives a material search page: it loads the materials for the profile's spreader machine type
 * and runs a similarity search against a filter the user edits. The first 10 matches are shown,
 * and more are added as the list is paged. Loading runs on a background task after each navigation
 * and stores the full list. Every change on the filter element recomputes the filtered list,
 * optionally limited to EasyMix-compatible materials, and hands it to a debounced background
 * search that replaces Materials. Tapping an item looks up or builds its favorite and opens an
 * option view, whose callbacks save the favorite and navigate to the diary or the EasyMix page.
 * Search values entered in imperial units are converted to metric before they reach the filter.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.AppFramework.Core.Logging;
using AutoMapper;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using static Unit_Conversion.DependencyServices.ServiceInterfaces.IUnitConverterService;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Models;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.Core.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SpreaderToolbox.Units;
using Unit_Conversion.Enums;
using SpreaderToolbox.ViewModels.CustomViewsViewModel.MaterialViewsViewModel;
using SpreaderToolbox.Models.State;

namespace SpreaderToolbox.ViewModels.MaterialFolder
{
    /// <summary>
    /// State crosses threads here: _fullAppFilterElements and _filteredList are written by the
    /// loading task and the filter handler and read by the delayed search thread and the reload
    /// command. Materials and the busy flags are changed inside main-thread invocations.
    /// </summary>
    public class SearchPageViewModel : BaseViewModel
    {
        #region services

        private readonly IAppFilterElementService _appFilterElementService;
        private readonly IImageFactory _imageFactory;
        private readonly IMaterialFavoriteService materialFavoriteService;
        private readonly ISynchronizationService syncService;
        private readonly IUnitConverterService unitConverterService;
        private readonly ILogger _logger;
        private readonly IPropertyService _propertyService;
        private readonly IDiaryStateService _diaryStateService;
        private readonly IUnitResolverService unitResolverService;
        private readonly IValueFormattingService valueFormattingService;
        private readonly IMapper _mapper;

        #endregion services

        #region private properties

        /// <summary>
        /// Holds the latest similarity result for the filter; ProcessSearchResult shows its first
        /// 10 entries and ReLoad appends further entries from it by index.
        /// </summary>
        private List<AppFilterElement> _filteredList;
        private MaterialFilterElement _filterElement;
        /// <summary>
        /// Materials for the current machine type as stored by LoadDataAsync; while it is empty the
        /// filter handler leaves _filteredList unchanged.
        /// </summary>
        private IReadOnlyList<AppFilterElement> _fullAppFilterElements;
        /// <summary>
        /// Set while ReLoad appends items, so a second reload request arriving in the meantime
        /// returns at once.
        /// </summary>
        private bool _reloadIsRunning;
        /// <summary>
        /// True when the navigation parameters contain easymix_filter; the filter handler then
        /// searches only materials that pass CheckCompatibility.
        /// </summary>
        private bool _checkForEasyMixCompatibility;
        private bool _isSync = false;
        private Thread _searchThread;
        /// <summary>
        /// Sequence number of the latest search request, incremented atomically by
        /// HandleSearchThread; a delayed search publishes only if its number is still the latest.
        /// </summary>
        private int _searchCount;
        private string _nextText;


        /// <summary>
        /// Fixed at construction from the profile's unit type; it chooses the unit labels, the
        /// value formatting and whether search input is converted.
        /// </summary>
        private Unit_Conversion.Enums.MeasurementSystem CurrentMeasurementSystem { get; }
        private bool IsCurrentMeasurementSystemImperial => CurrentMeasurementSystem.Equals(Unit_Conversion.Enums.MeasurementSystem.IMPERIAL);

        private double? searchDiameter;
        private double? searchBulkDensity;
        private MaterialOptionViewViewModel materialOptionViewViewModel;

        #endregion private properties

        /// <summary>
        /// Unit label for the diameter field in the current measurement system, resolved again on
        /// each read.
        /// </summary>
        public string DiameterText => unitResolverService.ResolveUnitText(CurrentMeasurementSystem, MeasurementType.DIAMETER);

        public string BulkDensityText => unitResolverService.ResolveUnitText(CurrentMeasurementSystem, MeasurementType.BULKDENSITY);

        /// <summary>
        /// Seeds the filter with the profile's machine type before any data loads and wires its
        /// PropertyChanged, so each filter property change starts a new search.
        /// </summary>
        public SearchPageViewModel(IPageDialogService pageDialogService,
                                   INavigationStackService navigationStackService,
                                   ILoggerFactory loggerFactory,
                                   IDiaryStateService diaryStateService,
                                   IPropertyService propertyService,
                                   IAppFilterElementService appFilterElementService,
                                   IImageFactory imageFactory,
                                   IMaterialFavoriteService materialFavoriteService,
                                   ISynchronizationService syncService,
                                   IUnitConverterService unitConverterService,
                                   IReportService reportService,
                                   IUnitResolverService unitResolverService,
                                   IValueFormattingService valueFormattingService,
                                   IMapper mapper)
            : base(pageDialogService, navigationStackService, reportService)
        {
            Materials = new ObservableCollection<MaterialListItem>();

            filterElement = new MaterialFilterElement
            {
                machineTypes = new List<string>() { diaryStateService.diaryState.profile.spreader.settingsMachineType }
            };

            filterElement.PropertyChanged += FilterElement_PropertyChanged;
            cancelCommand = new AsyncRelayCommand(Cancel);
            reloadItems = new AsyncRelayCommand<MaterialListItem>(ReLoad);
            itemTappedCommand = new AsyncRelayCommand<MaterialListItem>(SelectMaterialForDiary);
            expanderTappedCommand = new RelayCommand<int>(ExpanderTapped);

            _propertyService = propertyService;
            _appFilterElementService = appFilterElementService;
            _imageFactory = imageFactory;
            this.materialFavoriteService = materialFavoriteService;
            this.syncService = syncService;
            this.unitConverterService = unitConverterService;
            this.unitResolverService = unitResolverService;
            this.valueFormattingService = valueFormattingService;
            _mapper = mapper;
            _diaryStateService = diaryStateService;
            _logger = loggerFactory.CreateLogger(this);
            _fullAppFilterElements = new List<AppFilterElement>();

            // A unit type equal to IMPERIAL, ignoring case, selects IMPERIAL; any other text or a
            // missing profile yields METRIC, so "imperial" gives IMPERIAL while "metric" or null
            // gives METRIC.
            CurrentMeasurementSystem = _diaryStateService?.diaryState?.profile?.unitType.Equals(Unit_Conversion.Enums.MeasurementSystem.IMPERIAL.ToString(), StringComparison.OrdinalIgnoreCase) == true
                ? Unit_Conversion.Enums.MeasurementSystem.IMPERIAL : Unit_Conversion.Enums.MeasurementSystem.METRIC;

            // The option view calls back into this view model: goToDiary saves and navigates,
            // delete removes the favorite by id, and saveCallBack saves and reloads the list; it
            // stays hidden until an item is tapped.
            MaterialOptionViewViewModel = new MaterialOptionViewViewModel(
                goToDiary: GoToDiary,
                edit: null, // nicht vorhanden in SearchPage
                delete: fav => this.materialFavoriteService.RemoveMaterialFavoriteById(fav.id),
                saveCallBack: UpdateMaterialFavorite,
                valueFormattingService)
            {
                MaterialChooserIsVisible = false
            };

        }

        #region Properties

        public double? SearchDiameter
        {
            get => searchDiameter;
            set
            {
                // A null value is ignored, so both the stored value and the filter keep their
                // previous values.
                if (value != null)
                {
                    SetProperty(ref searchDiameter, value);
                    // The filter always receives millimetres: in imperial mode the entered value
                    // goes through ConvertSgnToMillimeters, and in metric mode it is passed
                    // unchanged.
                    filterElement.kdMittel = IsCurrentMeasurementSystemImperial ? unitConverterService.ConvertSgnToMillimeters(searchDiameter.Value) : searchDiameter;
                }
            }
        }

        public double? SearchBulkDensity
        {
            get => searchBulkDensity;
            set
            {
                if (value != null)
                {
                    SetProperty(ref searchBulkDensity, value);
                    // As with the diameter, imperial pounds per gallon are converted to kilograms
                    // per litre, so the filter holds metric bulk density.
                    filterElement.weight1L = IsCurrentMeasurementSystemImperial ? unitConverterService.ConvertPoundsPerGallonToKilogramsPerLiter(searchBulkDensity.Value) : searchBulkDensity;
                }
            }
        }

        public MaterialOptionViewViewModel MaterialOptionViewViewModel
        {
            get => materialOptionViewViewModel;
            set => SetProperty(ref materialOptionViewViewModel, value);
        }


        public ICommand cancelCommand { get; set; }
        public ICommand itemTappedCommand { get; set; }

        public ICommand reloadItems { get; set; }

        public ICommand imageTappedCommand { get; set; }

        public ICommand expanderTappedCommand { get; set; }

        /// <summary>
        /// These flags and rotations are plain auto-properties, so ExpanderTapped and LoadDataAsync
        /// raise their change notifications by hand.
        /// </summary>
        public bool isName { get; set; }
        public bool isNutrient { get; set; }
        public int nutrientExpanderRot { get; set; }
        public int charExpanderRot { get; set; }
        public bool isCharacteristics { get; set; }

        #region Image

        public ImageSource densityImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schuettdichte_klein.png");
        public ImageSource sizeIconSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_durchmesser_klein.png");

        public ImageSource checkSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_haken_orange.png");
        public ImageSource expanderImage => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_dropdown_klein.png");
        #endregion

        public MaterialFilterElement filterElement
        {
            get => _filterElement;
            set
            {
                SetProperty(ref _filterElement, value);
            }
        }

        public string nextText
        {
            get => _nextText;
            set => SetProperty(ref _nextText, value);
        }

        public string pageTitle => AppResources.MaterialSearch;

        public string cancelText => AppResources.Cancel;

        public string name => AppResources.Name;

        public string results => AppResources.Results;
        public string add => AppResources.Add;
        public string textCaO => "Ca / CaO / CaCO3";
        public string textS => "S / SO3";
        public string textMGO => "MgO / MgCO3";
        public string textK => "K";
        public string textP => "P / P205";
        public string textN => "N";
        public string nutrientSearchText => AppResources.SearchNutrient;

        public string charSearchText => AppResources.SearchNutrient;

        public ObservableCollection<MaterialListItem> Materials { get; set; }

        public bool isSync { get => _isSync; set => SetProperty(ref _isSync, value); }

        public bool checkForEasyMixCompatibility { get => _checkForEasyMixCompatibility; set => SetProperty(ref _checkForEasyMixCompatibility, value); }
        #endregion Properties

        #region INavigationService

        /// <summary>
        /// Runs on every navigation to the page and is called again after a favorite is removed or
        /// saved, which reloads the list from scratch. LoadDataAsync runs on the thread pool
        /// without being awaited, so navigation returns before the data is there.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parametersP)
        {
            base.OnNavigatedTo(parametersP);

            // The check reads the stored parameters rather than parametersP. Cancel and item
            // selection delete this key, so the next navigation here falls back to the
            // unrestricted search.
            if (parameters.ContainsKey("easymix_filter"))
            {
                checkForEasyMixCompatibility = true;
            }
            else
            {
                checkForEasyMixCompatibility = false;
            }

            Task.Run(async () =>
            {
                await LoadDataAsync();
            });
        }

        #endregion INavigationService

        #region commands

        /// <summary>
        /// Called for every property change on the filter. LoadDataAsync also calls it once
        /// directly with the name start, which matches no case in SetSimilarValues and simply runs
        /// the search.
        /// </summary>
        private void FilterElement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Copying a nutrient value to its related fields sets further filter properties first,
            // which can raise this handler again before the search below runs.
            SetSimilarValues(e.PropertyName);
            //Lese Daten aus Viewmodel ein und suche ähnliche Daten
            if (checkForEasyMixCompatibility)
            {
                if (_fullAppFilterElements?.Any() == true && filterElement != null)
                {
                    // EasyMix mode drops incompatible materials before the similarity search and
                    // keeps the first 40 results.
                    _filteredList = _fullAppFilterElements?.Where(CheckCompatibility)
                        .FindSimilar(filterElement)
                        ?.Take(40)
                        .ToList();
                }
            }
            else
            {
                // When nothing is loaded yet or the filter is missing, _filteredList keeps its
                // previous content, but a search is still scheduled below.
                if (_fullAppFilterElements?.Any() == true && filterElement != null)
                {
                    // Without EasyMix filtering, all loaded materials are searched; the enclosing
                    // check has already ensured that filterElement is set.
                    _filteredList = _fullAppFilterElements?.FindSimilar(filterElement)?.ToList();

                    if (filterElement != null)
                    {
                        _filteredList = _filteredList?.Take(40).ToList();
                    }
                    else
                    {
                        var searchResult =
                             _filteredList?.
                             Where(x => x?.rank > 0).
                             OrderByDescending(x => x?.rank).ThenBy(x => x?.name).ToList();
                         
                        _filteredList = searchResult?.Any() is true ? searchResult : _filteredList?.Take(100).
                            OrderByDescending(x => x?.rank).ThenBy(x => x?.name).ToList();
                    }
                }
            }

            // Every change schedules a debounced publication, even when the list was not
            // recomputed.
            HandleSearchThread();
        }

        #region Helpers

        // If value is only filled on one nutrient value, put default value on all similar
        private void SetSimilarValues(string propertyName)
        {
            // Example: entering 30 for ca sets cao and caco3 to 30 as well; setting so3, cao or
            // another derived field directly copies nothing back.
            switch (propertyName)
            {
                case "s":
                    filterElement.so3 = filterElement.s;
                    break;

                case "ca":
                    filterElement.cao = filterElement.ca;
                    filterElement.caco3 = filterElement.ca;
                    break;

                case "p":
                    filterElement.p205 = filterElement.p;
                    break;

                case "mgo":
                    filterElement.mgco3 = filterElement.mgo;
                    break;
            }
        }

        /// <summary>
        /// An element counts as EasyMix-compatible only when diameter, bulk density and massAma are
        /// all positive and acWeite50 is at least 9. A null element or a null value fails the
        /// pattern, so an acWeite50 of 8 or a missing weight1L excludes the element.
        /// </summary>
        private bool CheckCompatibility(AppFilterElement arg)
            => arg is {
                          kdMittel: > 0,
                          weight1L: > 0,
                          massAma: > 0,
                          acWeite50: not null,
                          acWeite50: >= 9
                      };

        #endregion Helpers

        /// <summary>
        /// The EasyMix filter marker is dropped from the parameters before navigating back.
        /// </summary>
        private async Task Cancel()
        {
            if (parameters.ContainsKey("easymix_filter"))
            {
                NavigationParameterService.DeleteNavigationParameter(parameters, "easymix_filter");
            }

            await NavigateBack();
        }

        /// <summary>
        /// Opens the option view for a tapped item. It reuses the stored favorite for the same
        /// material when one exists, so its star state is shown; otherwise it builds an unstarred
        /// favorite from the list item without saving it.
        /// </summary>
        private async Task SelectMaterialForDiary(MaterialListItem mt)
        {
            if (mt is null)
            {
                _logger.LogError("SelectedMaterialFavorite is null");
                return;
            }

            var list = await materialFavoriteService
                .GetAllMaterialFavoritesByMachineType(_diaryStateService?.diaryState?.profile?.spreader?.settingsMachineType);
            // A favorite matches when its id equals the element's countryRelId, and a newly built
            // favorite below uses that same id.
            var materialFavorite = list.FirstOrDefault(x => x.id.Equals(mt.appFilterElement.countryRelId));
            materialFavorite ??= new MaterialFavorite
            {
                appFilterElement = mt.appFilterElement,
                id = mt.appFilterElement.countryRelId,
                hasStar = false
            };

            // The star image follows hasStar, so a newly built favorite shows the empty star.
            materialOptionViewViewModel.StarSource = materialFavorite.hasStar == true ? ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.filled_star.png")
                : ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.empty_star.png");

            materialOptionViewViewModel.SelectedCountrySource = _imageFactory.GetImageSourceCountry(materialFavorite?.appFilterElement?.country);
            materialOptionViewViewModel.IsForEasymix = parameters.ContainsKey("easymix");
            MaterialFavoriteModel materialFavoriteModel = _mapper.Map<MaterialFavoriteModel>(materialFavorite);
            // The option view receives the raw favorite, its AutoMapper-mapped model and the
            // measurement system.
            materialOptionViewViewModel.SetMaterialFavorite(CurrentMeasurementSystem, materialFavorite, materialFavoriteModel);
            if (materialFavorite.IsEasyMix())
            {
                materialOptionViewViewModel.SelectedMaterialImage =
                                                                    ImageSource.FromResource(
                                                                                             "SpreaderToolbox.Resources.Icons.easymix_logo.png");
            }
            else
            {
                materialOptionViewViewModel.SelectedMaterialImage =
                                                                    await _imageFactory.LoadMaterialImageAsync(materialFavorite.appFilterElement.imageName);
            }

            // Once an item is chosen, the EasyMix filter marker is removed.
            if (parameters.ContainsKey("easymix_filter"))
            {
                NavigationParameterService.DeleteNavigationParameter(parameters, "easymix_filter");
            }

            // For an invalid favorite the user is asked: confirming deletes it and reruns
            // OnNavigatedTo to reload, without opening the option view; cancelling opens the view
            // with InvalidData set.
            if (materialFavorite.isInvalid == true)
            {
                if (await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning,
                                                              AppResources.InvalidFavoriteText,
                                                              AppResources.DisplayAlertOk,
                                                              AppResources.Cancel))
                {
                    await materialFavoriteService.RemoveMaterialFavoriteById(materialFavorite?.id);
                    OnNavigatedTo(parameters);

                    return;
                }

                materialOptionViewViewModel.InvalidData = true;
            }

            materialOptionViewViewModel.MaterialChooserIsVisible = true;

            if (parameters?.ContainsKey("easymix") ?? false)
            {
                materialOptionViewViewModel.IsForEasymix = true;
            }

           
        }
        #region Private Methods 
         
        /// <summary>
        /// Shows the busy state and loads all materials for the stored profiles. It keeps those for
        /// the spreader's machine type, runs the first search through the filter handler, and then
        /// clears the busy state.
        /// </summary>
        private async Task LoadDataAsync()
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    isSync = true;
                    isName = true;
                    RaisePropertyChanged("isSync");
                    RaisePropertyChanged("isName");
                });

                var profileXml = _propertyService.LoadProfiles();
                var list = await _appFilterElementService.GetAppFilterElements(profileXml).ConfigureAwait(false);

                if (list.Count() == 0)
                {
                    // The hint, the pull synchronization and the navigation home are posted to the
                    // main thread without waiting, so loading continues below with the empty list.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.NoAppFilterFound, AppResources.DisplayAlertOk);
                        _logger.LogError("Es sind keine Dünger vorhanden, Daten werden neu synchronisiert!");

                        syncService.TriggerSynchronization(SynchronizationModeRequest.Pull);
                        await NavigateHome();
                    });
                }

                try
                {
                    // Machine types are compared ignoring case, and an element without
                    // machineTypes is excluded.
                    list = list?.Where(mt => mt?.machineTypes?.Contains(_diaryStateService?.diaryState?.profile?.spreader?.settingsMachineType,
                                                                        StringComparer.OrdinalIgnoreCase) == true).ToList();
                }
                catch (NullReferenceException)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await pageDialogService?.DisplayAlertAsync(AppResources.Hint,
                                                                   AppResources.SearchPageNoMaterialForProfile,
                                                                   AppResources.DisplayAlertOk);
                        _fullAppFilterElements = new List<AppFilterElement>();
                    });
                }

                _fullAppFilterElements = list;
                // The initial search runs here on the loading thread, with whatever values the
                // filter currently holds.
                FilterElement_PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs("start"));

                await Device.InvokeOnMainThreadAsync(() =>
                {
                    isSync = false;
                    RaisePropertyChanged("isSync");
                });
            }
            catch (Exception e)
            {
                // Exceptions end here and are not rethrown; OnNavigatedTo does not await this
                // task, so a rethrow would go unobserved.
                ReportService.SendCrashReport(e);
                _logger.LogError($"Error : {DateTime.Now:O} || Error occured in LoadDataAsync, SearchPageViewModel || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
            }
        }

        /// <summary>
        /// Replaces Materials with the first page of results: at most 10 items, built off the main
        /// thread and swapped in on it. A null list produces an empty page.
        /// </summary>
        private async Task ProcessSearchResult(List<AppFilterElement> materialsList)
        {
            List<MaterialListItem> lmi;
            try
            {
                lmi = new List<MaterialListItem>();
                int count = 0;
                if (materialsList != null)
                {
                    foreach (AppFilterElement ap in materialsList.Take(10))
                    {
                        lmi.Add(CreateMaterialListItem(ap));

                        count++;
                        // Only the tenth item is flagged isLast, which lets ReLoad append more.
                        // With 25 results, items 0 to 9 are shown and item 9 is flagged; with 7
                        // results no item is flagged, and ReLoad ignores every item.
                        if (count >= 10)
                        {
                            var lastItem = lmi.Last();
                            if (lastItem != null)
                            {
                                lastItem.isLast = true;
                            }
                            break;
                        }
                    }
                }

                await Device.InvokeOnMainThreadAsync((() =>
                {
                    if (lmi != null)
                    {
                        Materials = new ObservableCollection<MaterialListItem>(lmi);
                    }

                    RaisePropertyChanged("Materials");
                }));
            }
            catch (Exception e)
            {
                ReportService.SendCrashReport(e);
                _logger?.LogError($"Error : {DateTime.Now:O} || Error occured in ProcessSearchResult, SearchPageViewModel || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
            }
        }

        /// <summary>
        /// Appends the next results when the flagged last item is passed in. An item whose isLast
        /// is false makes the method return at once, while a null item does not.
        /// </summary>
        private async Task ReLoad(MaterialListItem data)
        {
            if (data?.isLast == false || _reloadIsRunning)
            {
                return;
            }

            _reloadIsRunning = true;

            try
            {
                if (Materials != null)
                {
                    // All current flags are cleared first, so only items flagged in this pass mark
                    // the end of the page.
                    foreach (MaterialListItem t in Materials.Where(t => t != null))
                    {
                        t.isLast = false;
                    }

                    await Device.InvokeOnMainThreadAsync((() =>
                    {
                        var lastCount = Materials.Count;
                        var count = lastCount;

                        // Trace with 10 items shown and 30 filtered: indexes 10 to 15 are added,
                        // six items in all, and the checks after the fifth and sixth additions
                        // flag the items at 14 and 15 as last. If the filtered list ends before
                        // five additions, nothing is flagged and paging stops.
                        while (count - lastCount <= 5)
                        {
                            if (count >= _filteredList?.Count)
                            {
                                break;
                            }

                            if (_filteredList != null)
                            {
                                Materials?.Add(CreateMaterialListItem(_filteredList[count]));
                            }

                            count++;

                            if (count - lastCount >= 5)
                            {
                                var lastItem = Materials?.Last();
                                if (lastItem is not null)
                                {
                                    lastItem.isLast = true;
                                }
                            }
                        }
                    }));
                }

                _reloadIsRunning = false;
            }
            catch (Exception e)
            {
                ReportService.SendCrashReport(e);
                _logger?.LogError($"Error : {DateTime.Now:O} || Error occured in ReLoad, SearchPageViewModel || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
            }
            finally
            {
                // The finally block also clears the guard after a reported exception, so later
                // reloads are not blocked.
                _reloadIsRunning = false;
            }
        }

        /// <summary>
        /// Formats diameter and bulk density in the current unit system. The material and country
        /// image loads are handed to the item as tasks that are not awaited here.
        /// </summary>
        private MaterialListItem CreateMaterialListItem(AppFilterElement element)
        {
            var diameterText = valueFormattingService.FormatValueWithUnit(CurrentMeasurementSystem, element.kdMittel, MeasurementType.DIAMETER);
            var bulkDensityText = valueFormattingService.FormatValueWithUnit(CurrentMeasurementSystem, element.weight1L, MeasurementType.BULKDENSITY);

            return new MaterialListItem(element, _imageFactory?.LoadMaterialImageAsync(element?.imageName), Task.Run(() => _imageFactory?.GetImageSourceCountry(element?.country)), diameterText, bulkDensityText);
        }

        /// <summary>
        /// Builds a favorite from the element and saves it. If creation or saving fails, the error
        /// is reported and the method returns the created favorite, or null, instead of throwing.
        /// </summary>
        private async Task<MaterialFavorite> SaveAsFavorite(AppFilterElement appFilterElement)
        {
            MaterialFavorite materialFavorite = null;

            try
            {
                materialFavorite = appFilterElement.CreateFavorite(null);
                await materialFavoriteService.SaveMaterialFavorite(materialFavorite);
            }
            catch (Exception e)
            {
                ReportService.SendCrashReport(e);
                _logger?.LogError($"Error : {DateTime.Now:O} || Error occured in SaveAsFavorite, SearchPageViewModel || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
            }

            return materialFavorite;
        }

        private void HandleSearchThread()
        {
            // A new search supersedes the previous one (threads cannot be aborted on .NET), so
            // only the newest filter result reaches Materials. The 500 ms delay debounces fast
            // typing: each keystroke restarts the wait.
            var search = Interlocked.Increment(ref _searchCount);

            // The thread body is an async lambda, so the thread itself ends at the first await and
            // the rest resumes on the thread pool. _filteredList is read after the delay, so the
            // newest list is published. Example: three changes within 500 ms get numbers 1 to 3,
            // and only number 3 publishes.
            _searchThread = new Thread(async () =>
            {
                await Task.Delay(500);
                if (search == _searchCount) await ProcessSearchResult(_filteredList);
            });

            _searchThread.Start();
        }

        #endregion Private Methods 
        
        /// <summary>
        /// Toggles a filter section: 0 flips the nutrient section and 1 the characteristics
        /// section, turning the arrow between 0 and 180 degrees; any other value does nothing.
        /// </summary>
        private void ExpanderTapped(int o)
        {
            switch (o)
            {
                case 0:
                    nutrientExpanderRot = nutrientExpanderRot == 0 ? 180 : 0;
                    isNutrient = !isNutrient;
                    RaisePropertyChanged("nutrientExpanderRot");
                    RaisePropertyChanged("isNutrient");
                    break;

                case 1:
                    charExpanderRot = charExpanderRot == 0 ? 180 : 0;
                    isCharacteristics = !isCharacteristics;
                    RaisePropertyChanged("charExpanderRot");
                    RaisePropertyChanged("isCharacteristics");
                    break;

                default:
                    break;
            }
        }
        #endregion commands

        #region methods
        /// <summary>
        /// Save callback of the option view: it stores the element as a favorite on the thread
        /// pool, then reruns OnNavigatedTo on the main thread to reload the list.
        /// </summary>
        private void UpdateMaterialFavorite(MaterialFavorite materialFavorite)
        {
            _ = Task.Run(async () =>
                              {
                                  try
                                  {
                                      await SaveAsFavorite(materialFavorite.appFilterElement);

                                      Device.BeginInvokeOnMainThread(() => { OnNavigatedTo(parameters); });
                                  }
                                  catch (Exception e)
                                  {
                                      ReportService.SendCrashReport(e);
                                      _logger.LogError($"Error : {DateTime.Now:O} || Error occured in UpdateMaterialFavorite, SearchPageViewModel || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
                                  }
                              });
        }

        #endregion

        /// <summary>
        /// Select callback: it saves the element as a favorite without waiting. It then either adds
        /// the element to the EasyMix list and opens EasyMixPage with the current parameters, or
        /// puts a starred favorite into the diary state and opens DiaryPage.
        /// </summary>
        private void GoToDiary(MaterialFavorite materialFavorite)
        {
            _ = SaveAsFavorite(materialFavorite.appFilterElement);

            if (parameters?.ContainsKey("easymix") ?? false)
            {
                _diaryStateService?.AddEasyMixItem(materialFavorite.appFilterElement);
                _ = NavigateTo("EasyMixPage", parameters, true);
                return;
            }

            if (_diaryStateService?.diaryState is not null)
            {
                // The diary favorite uses the materialTestId as its id and the current time as its
                // last usage; without a diary state, only the navigation happens.
                _diaryStateService?.SetMaterialFavorite(new MaterialFavorite
                {
                    id = materialFavorite.appFilterElement?.materialTestId,
                    lastUsage = DateTime.Now,
                    appFilterElement = materialFavorite?.appFilterElement,
                    hasStar = true
                });
            }
            _ = NavigateTo("DiaryPage");
        }
    }
}
