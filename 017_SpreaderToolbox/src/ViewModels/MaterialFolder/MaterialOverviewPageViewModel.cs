/*
 * Backs a page that lists the material favorites saved for the machine type of the current
 * profile. Depending on the navigation parameters, the page shows either starred favorites or
 * EasyMix favorites only. OnNavigatedTo fills the bound materials collection on a background task,
 * one load at a time. Tapping an item loads it into a shared MaterialOptionViewViewModel. That
 * view model calls back into GoToDiary, EditEasyMix, DeleteEasyMix and UpdateMaterialFavorite,
 * which change the diary state or the stored favorites and then either navigate away or reload the
 * list. The inherited parameters act as the page's mode flags, and "only_easymix" is removed from
 * them before leaving through several paths.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.UI.CustomListItems;
using Selviria.IoM.AppFramework.Core.Logging;
using SpreaderToolbox.Core.Extensions;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using AutoMapper;
using SpreaderToolbox.Units;
using SpreaderToolbox.ViewModels.CustomViewsViewModel.MaterialViewsViewModel;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Resx;
using Nito.AsyncEx;
using System;
using System.Threading.Tasks;

namespace SpreaderToolbox.ViewModels.MaterialFolder
{
    public class MaterialOverviewPageViewModel : BaseViewModel
    {
        private readonly IImageFactory _imageFactory;
        private readonly IMaterialFavoriteService materialFavoriteService;
        private readonly IEasyMixService easyMixService;
        private readonly IAppFilterElementService appFilterElementService;
        private readonly ILogger _logger;
        private readonly IPropertyService _propertyService;
        private readonly IDiaryStateService diaryStateService;
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IMapper _mapper;
        /// <summary>
        /// Backing field for addText, which each load sets to the label of the add button.
        /// </summary>
        private string _addText;
        /// <summary>
        /// Held for the whole of each load, so a reload started from a callback waits until the
        /// running load finishes clearing and filling the list.
        /// </summary>
        private readonly AsyncLock _loadLock = new AsyncLock();

        /// <summary>
        /// The option panel starts hidden (MaterialChooserIsVisible = false) and is only shown once
        /// ItemTapped has filled it with a favorite.
        /// </summary>
        public MaterialOverviewPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IPropertyService propertyService, IDiaryStateService diaryStateService, IMachineProfileRepository machineProfileRepository, ILoggerFactory loggerFactory, IImageFactory imageFactory, IMaterialFavoriteService materialFavoriteService, IEasyMixService easyMixService, IAppFilterElementService appFilterElementService, IReportService reportService, IValueFormattingService valueFormattingService, IMapper mapper) : base(pageDialogService, navigationStackService, reportService)
        {
            _logger = loggerFactory.CreateLogger(this);
            LeftImageCommand = new AsyncRelayCommand(Cancel);
            RightImageCommand = new AsyncRelayCommand(Plus);
            itemTappedCommand = new AsyncRelayCommand<SmallMaterialListItem>(ItemTapped);
            _propertyService = propertyService;
            _imageFactory = imageFactory;
            this.materialFavoriteService = materialFavoriteService;
            this.easyMixService = easyMixService;
            this.appFilterElementService = appFilterElementService;
            _machineProfileRepository = machineProfileRepository;
            this.diaryStateService = diaryStateService;
            _mapper = mapper;
            PageTitle = AppResources.MaterialFavorites;
            // The panel gets four callbacks into this class, so its buttons run the navigation,
            // edit, delete and star logic defined below.
            MaterialOptionViewViewModel = new MaterialOptionViewViewModel(this.GoToDiary, this.EditEasyMix, this.DeleteEasyMix, UpdateMaterialFavorite, valueFormattingService) { MaterialChooserIsVisible = false };
        }

        /// <summary>
        /// Plain auto-property with no change notification, so the EasyMix-only load raises
        /// PropertyChanged for it explicitly once it replaces the title.
        /// </summary>
        public string PageTitle { get; set; }

        private MaterialOptionViewViewModel materialOptionViewViewModel;
        public MaterialOptionViewViewModel MaterialOptionViewViewModel
        {
            get { return materialOptionViewViewModel; }
            set { SetProperty(ref materialOptionViewViewModel, value); }
        }

     

       
        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons", null, 24d);

        

        /// <summary>
        /// Bound to the view, so the load clears and adds to it on the main thread.
        /// </summary>
        public ObservableCollection<SmallMaterialListItem> materials { get; set; } = new ObservableCollection<SmallMaterialListItem>();
        

        public ICommand LeftImageCommand { get; set; }
        public ICommand RightImageCommand { get; set; }
        public ICommand itemTappedCommand { get; set; }

        /// <summary>
        /// A new command is built on each get. With "only_easymix" set, it removes that flag, drops
        /// any selected favorite, starts an empty EasyMix and opens EasyMixPage. Otherwise it opens
        /// SearchPage, and without a diary state service it only shows an error alert.
        /// </summary>
        public ICommand AddNewFavoriteCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    if (diaryStateService == null)
                    {
                        return pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.DiaryPageUnknownError, AppResources.DisplayAlertOk);
                    }

                    // A null parameter set counts as "flag absent" through the ?? false.
                    if (parameters?.ContainsKey("only_easymix") ?? false)
                    {
                        parameters = NavigationParameterService.DeleteNavigationParameter(parameters, "only_easymix");
                        if (diaryStateService.diaryState?.materialFavorite != null)
                        {
                            diaryStateService.SetMaterialFavorite(null);
                        }
                        diaryStateService.InitializeEasymix(null, withPostInit: true);
                        return NavigateTo("EasyMixPage");
                    }

                    return NavigateTo("SearchPage");
                });
            }

        }

        public string addText
        {
            get { return _addText; }
            set { SetProperty(ref _addText, value); }
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The load runs off the UI thread and loads run one at a time. The list is cleared
            // and items are added on the main thread because the collection is bound to the view.
            Task.Run(async () => {
                using (await _loadLock.LockAsync())
                try
                {
                    await Device.InvokeOnMainThreadAsync(() => materials?.Clear());

                    // The profile id selects the machine profile; a missing profile makes the
                    // favorites query use an empty machine type.
                    var profileId = _propertyService.LoadProfiles();
                    var profile = await _machineProfileRepository.GetOneById(profileId);



                    addText = SpreaderToolbox.Resx.AppResources.AddFavorite;

                    var favorites = await materialFavoriteService.GetAllMaterialFavoritesByMachineType(profile == null ? string.Empty : profile.spreader.settingsMachineType);

                    // "easymix" removes EasyMix favorites but keeps nulls here; nulls are dropped
                    // later by the appFilterElement check in the loops.
                    if ( parameters?.ContainsKey("easymix") ?? false)
                    {
                        favorites = favorites?.Where(x => x == null || !x.IsEasyMix()).ToList();
                    }

                    // "easymix_filter" keeps favorites whose acWeite50 is at least 9, e.g. 9 or 12
                    // stay and 8 is dropped.
                    if (parameters?.ContainsKey("easymix_filter") ?? false)
                    {
                        favorites = favorites?.Where(x => x.appFilterElement.acWeite50 >= 9)?.ToList();
                    }

                    // In EasyMix-only mode every EasyMix favorite with an element is listed
                    // whether starred or not, and the add text and title switch to the EasyMix
                    // wording.
                    if (parameters?.ContainsKey("only_easymix") ?? false)
                    {
                        favorites = favorites?.Where(x => x != null && x.IsEasyMix()).ToList();
                        addText = AppResources.EasymixCreate;
                        PageTitle = AppResources.Easymix;
                        // Items are created and added inside one main-thread call, and each image
                        // load is awaited in turn, so the list grows in query order.
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                           
                            foreach (var materialFavorite in favorites.Where(x => x?.appFilterElement != null))
                            {
                                var materialFavoriteModel = _mapper.Map<MaterialFavorite, MaterialFavoriteModel>(materialFavorite);
                                var collection = materials;
                                if (collection != null)
                                {
                                    var newMaterial = new SmallMaterialListItem()
                                    {


                                        MaterialImage = materialFavorite.IsEasyMix()
                                            ? ImageSource.FromResource("SpreaderToolbox.Resources.Icons.easymix_logo.png", this.GetType().Assembly)
                                            : await _imageFactory.LoadMaterialImageAsync(materialFavorite?.appFilterElement?.imageName),
                                        MaterialFavoriteModel = materialFavoriteModel,
                                        MaterialFavorite = materialFavorite

                                    };
                                    collection.Add(newMaterial);
                                }
                            }

                            // Raised explicitly because PageTitle has no notifying setter, and
                            // materials is a settable property the view may re-read.
                            RaisePropertyChanged(nameof(materials));
                            RaisePropertyChanged(nameof(PageTitle));
                        });

                    }
                    else
                    {
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {

                            // Outside EasyMix-only mode, only favorites with hasStar == true
                            // appear; a null or false star hides the favorite.
                            foreach (var materialFavorite in favorites.Where(mf => mf?.appFilterElement != null && (mf.hasStar == true )))
                            {

                                var materialFavoriteModel = _mapper.Map<MaterialFavorite, MaterialFavoriteModel>(materialFavorite);
                                var collection = materials;
                                if (collection != null)
                                {
                                    var newMaterial = new SmallMaterialListItem()
                                    {


                                        MaterialImage = materialFavorite.IsEasyMix()
                                            ? ImageSource.FromResource("SpreaderToolbox.Resources.Icons.easymix_logo.png", this.GetType().Assembly)
                                            : await _imageFactory.LoadMaterialImageAsync(materialFavorite?.appFilterElement?.imageName),
                                        MaterialFavoriteModel = materialFavoriteModel,
                                        MaterialFavorite = materialFavorite,
                                        HasQr = materialFavorite?.appFilterElement
                                            ?.sharedKeys?.Any() == true

                                    };
                                    collection.Add(newMaterial);
                                }
                            }

                            RaisePropertyChanged(nameof(materials));
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the load is reported and logged, leaving whatever items were
                    // already added in place.
                    ReportService.SendCrashReport(ex);
                    _logger.LogError($"Error : {DateTime.Now.ToString("O")} ||" +
                          $" Error occured in OnNavigatedTo, MaterialOverviewPageViewModel ||" +
                         $" Error-Message: {ex.Message} ||" +
                         $" Stacktrace: {ex.StackTrace}");
                }
            });
        }


        /// <summary>
        /// Removes the EasyMix-only flag before going home, so the stored parameters no longer
        /// carry that mode.
        /// </summary>
        private async Task Cancel()
        {
            parameters = NavigationParameterService.DeleteNavigationParameter(parameters, "only_easymix");
            await NavigateHome();
        }

        /// <summary>
        /// Same flag removal, then an absolute navigation to SearchPage (the leading slash is
        /// Prism's absolute-URI form).
        /// </summary>
        private async Task Plus()
        {
            parameters = NavigationParameterService.DeleteNavigationParameter(parameters, "only_easymix");
            await NavigateTo("/SearchPage");
        }


        /// <summary>
        /// Fills the option panel from the tapped item and shows it. An invalid favorite first
        /// prompts the user: OK deletes it and reloads the list, and Cancel shows the panel flagged
        /// as invalid. Errors are only logged.
        /// </summary>
        private async Task ItemTapped(SmallMaterialListItem smallMaterialListItem)
        {
            try
            {

                if (smallMaterialListItem != null)
                {
                    // METRIC only when the diary profile's unitType matches "METRIC" ignoring
                    // case; a missing state, profile or other value gives IMPERIAL.
                    var measurementSystem = diaryStateService?.diaryState?.profile?.unitType.Equals(Unit_Conversion.Enums.MeasurementSystem.METRIC.ToString(), StringComparison.OrdinalIgnoreCase) == true ?
                        Unit_Conversion.Enums.MeasurementSystem.METRIC :
                        Unit_Conversion.Enums.MeasurementSystem.IMPERIAL;

                    materialOptionViewViewModel.StarSource = smallMaterialListItem.MaterialFavorite.hasStar == true ?
                        ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.filled_star.png", this.GetType().Assembly) :
                        ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.empty_star.png", this.GetType().Assembly);
                    materialOptionViewViewModel.SelectedCountrySource = _imageFactory.GetImageSourceCountry(smallMaterialListItem?.MaterialFavorite?.appFilterElement?.country);
                    materialOptionViewViewModel.IsForEasymix  = parameters.ContainsKey("easymix");

                    var materialFavoriteModel = _mapper.Map<MaterialFavoriteModel>(smallMaterialListItem.MaterialFavorite);
                    // The unit system is passed along with both the raw favorite and its mapped
                    // model, so the panel can format values in the chosen units.
                    materialOptionViewViewModel.SetMaterialFavorite(measurementSystem, smallMaterialListItem.MaterialFavorite, materialFavoriteModel);

#pragma warning disable CS4014 // Da auf diesen Aufruf nicht gewartet wird, wird die Ausführung der aktuellen Methode fortgesetzt, bevor der Aufruf abgeschlossen ist.
                    // The image loads on a separate task that is not awaited, so the panel can
                    // open before the picture arrives; EasyMix favorites use the embedded EasyMix
                    // logo instead.
                    Task.Run(async () =>
                    {
                        if (smallMaterialListItem?.MaterialFavorite != null && smallMaterialListItem.MaterialFavorite.IsEasyMix())
                        {
                            materialOptionViewViewModel.SelectedMaterialImage = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.easymix_logo.png", this.GetType().Assembly);
                        }
                        else
                        {
                            materialOptionViewViewModel.SelectedMaterialImage = await _imageFactory.LoadMaterialImageAsync(smallMaterialListItem?.MaterialFavorite?.appFilterElement.imageName);
                        }
                    });
#pragma warning restore CS4014 // Da auf diesen Aufruf nicht gewartet wird, wird die Ausführung der aktuellen Methode fortgesetzt, bevor der Aufruf abgeschlossen ist.

                    // Only an explicit isInvalid == true triggers the prompt; null counts as
                    // valid.
                    var isSelectFavorite = (smallMaterialListItem?.MaterialFavorite?.isInvalid == true);

                    if (isSelectFavorite)
                    {


                        var isOk = await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.InvalidFavoriteText, AppResources.DisplayAlertOk, AppResources.Cancel);

                        if (isOk) { 
                            // After deleting, the list is reloaded and the method returns early,
                            // so the panel is not shown for a favorite that no longer exists.
                            await materialFavoriteService.RemoveMaterialFavoriteById(smallMaterialListItem?.MaterialFavorite?.id);
                            OnNavigatedTo(parameters);
                            return;
                        }
                        else
                        {
                            // Choosing Cancel keeps the favorite but flags the panel's data as
                            // invalid before it is shown.
                            materialOptionViewViewModel.InvalidData = true;

                        }

                    }

                    materialOptionViewViewModel.MaterialChooserIsVisible = true;
                
               
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex.Message);
            }
        }
       


        /// <summary>
        /// Called by the option panel with a favorite. For an EasyMix favorite it stamps lastUsage
        /// with the current time and saves it. For any other favorite it deletes the stored entry,
        /// which removes it from the starred list. Either way it then hides the panel and reloads.
        /// A null favorite does nothing.
        /// </summary>
        private void UpdateMaterialFavorite(MaterialFavorite materialFavorite)
        {
            if (materialFavorite == null) return;
            Task.Run(async () =>
                {
                    try
                    {
                        if (materialFavorite.IsEasyMix())
                        {
                            materialFavorite.lastUsage = DateTime.Now;

                            await materialFavoriteService.EditMaterialFavorite(materialFavorite); 


                        }
                        else
                        {
                            await materialFavoriteService.RemoveMaterialFavoriteById(materialFavorite.id);
                        }

                        materialOptionViewViewModel.MaterialChooserIsVisible = false;
                        // Queued on the main thread after the save or delete finishes, so the
                        // reload sees the updated store.
                        Device.BeginInvokeOnMainThread(() => OnNavigatedTo(parameters));
                    }
                    catch (Exception ex)
                    {
                        ReportService.SendCrashReport(ex);
                        _logger.LogError($"Error : {DateTime.Now} || Error occured in ReLoad, SearchPageViewModel || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
                    }

                });  
        }

        /// <summary>
        /// In "easymix" mode the tapped material is added to the current EasyMix and EasyMixPage
        /// opens with the same parameters. Otherwise the favorite becomes the diary's material and
        /// DiaryPage opens. Navigation is not awaited.
        /// </summary>
        private async void GoToDiary(MaterialFavorite materialFavorite)
        {
            var profileId = _propertyService.LoadProfiles();
            if (parameters?.ContainsKey("easymix") ?? false)
            {
                diaryStateService?.AddEasyMixItem(materialFavorite.appFilterElement);
                this.NavigateTo("EasyMixPage", parameters, true).Ignore();
            }
            else
            {
                if (materialFavorite.IsEasyMix())
                {
                    // Picking a saved EasyMix first discards any EasyMix being built, then selects
                    // the favorite itself for the diary.
                    if (diaryStateService?.easymixState != null)
                    {
                        diaryStateService
                        .ClearEasymixState();
                    }

                    if (diaryStateService?.diaryState != null)
                    {
                        diaryStateService.SetMaterialFavorite(materialFavorite);
                    }
                }
                else
                {
                    // Materials with shared keys are used as stored. Otherwise the element is
                    // looked up again for the profile by countryRelId, and the first match
                    // replaces the stored element. An empty result shows an error and stays here.
                    var appFilterElements = materialFavorite?.appFilterElement?.sharedKeys?.Any() == true ?
                    new AppFilterElement[] { materialFavorite.appFilterElement }
                    : await appFilterElementService.GetAppFilterElements(profileId, x => x.countryRelId.Equals(materialFavorite.appFilterElement.countryRelId));
                    var appFilterElement = appFilterElements?.FirstOrDefault();
                    if (appFilterElement == null)
                    {
                        await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.DiaryPageUnknownError, AppResources.DisplayAlertOk);
                        return;
                    }
                    // The stored favorite object is updated in place with the element just looked
                    // up, before a copy is made for the diary.
                    materialFavorite.appFilterElement = appFilterElement;

                    if (diaryStateService?.diaryState != null)
                    {
                        // The diary gets a fresh starred favorite whose id is the element's
                        // materialTestId and whose lastUsage is the current time.
                        diaryStateService.SetMaterialFavorite(new MaterialFavorite() { id = materialFavorite.appFilterElement?.materialTestId, lastUsage = DateTime.Now, appFilterElement = materialFavorite.appFilterElement, hasStar = true });
                    }
                }

                this.NavigateTo("DiaryPage").Ignore();
            }
        }

        /// <summary>
        /// Works only when a diary state exists: the favorite is selected, an EasyMix is started
        /// from its element without post-initialisation, and the item list is then filled from the
        /// state that call just set up. "edit_mode_overview" is set and "only_easymix" is removed
        /// before EasyMixPage opens.
        /// </summary>
        private void EditEasyMix(MaterialFavorite materialFavorite)
        {
            if (diaryStateService?.diaryState != null)
            {
                diaryStateService.SetMaterialFavorite(materialFavorite);
                diaryStateService.InitializeEasymix(materialFavorite.appFilterElement, withPostInit: false);
                easyMixService.FillEasyMixItemList(diaryStateService.easymixState);
                parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "edit_mode_overview", true);
                parameters = NavigationParameterService.DeleteNavigationParameter(parameters, "only_easymix");
                this.NavigateTo("EasyMixPage").Ignore();
            }
        }

        /// <summary>
        /// Does nothing without an element id. Otherwise it removes the matching row, asks the
        /// service to delete the favorite by its own id without awaiting, and reloads.
        /// </summary>
        private void DeleteEasyMix(MaterialFavorite materialFavorite)
        {
            if (string.IsNullOrEmpty(materialFavorite?.appFilterElement?.id)) return;


            // Rows are matched by element id, not favorite id; the first match is taken.
            var item = materials?.FirstOrDefault(x => x?.MaterialFavorite?.appFilterElement?.id?.Equals(materialFavorite.appFilterElement.id) == true);

            var index = materials?.IndexOf(item);

            // A missing row gives FirstOrDefault null and IndexOf -1, and a null collection gives
            // a null index; both fail this pattern, so nothing is removed.
            if (index is >= 0)
            { 
                materials.RemoveAt((int)index);
            }

            materialFavoriteService.RemoveMaterialFavoriteById(materialFavorite.id);

            this.OnNavigatedTo(parameters);

        }
    }
}
