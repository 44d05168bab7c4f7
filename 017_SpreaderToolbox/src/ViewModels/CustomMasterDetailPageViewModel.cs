/*
 * Drives the app's main master-detail page: the constructor wires services, subscribes to the
 * machine-QR-deleted event, builds the connection-quality view model, starts a set of one-time
 * data migrations guarded by stored boolean flags, and kicks off the daily synchronization without
 * awaiting it. Each navigation to the page clears the navigation stack, loads the current user,
 * then builds the side menu and the machine-profile carousel in parallel before showing the
 * what's-new overlay. Sync progress travels from the synchronization service's context-change
 * event through Observe into SynchronizationProgress, which is always written on the main thread.
 * The page commands navigate to feature pages, but open the profile-creation bottom sheet instead
 * when no item has a machine available.
 */
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.QualitySources;
using Selviria.IoM.AppFramework.Core.Functional;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Extensions.StringExtensions;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.QR.Extensions;
using SpreaderToolbox.QR.Services;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.Services.MachineProfileCreation;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Services.WhatsNew;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Diaries;
using SpreaderToolbox.Synchronization.Entities.Diaries;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Rx;
using SpreaderToolbox.ViewModels.BluetoothFolder;
using SpreaderToolbox.ViewModels.MachineProfileFolder;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels
{
    public class
        CustomMasterDetailPageViewModel : BaseViewModel
    {
        private readonly IPropertyService _propertyService;
        
        private readonly ILogger logger;
        private readonly IDiaryStateService diaryStateService;

        private readonly IImageFactory imageFactory;
        private readonly IMainThread mainThread;

        private readonly IGlobalStateService globalStateService;
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly ISynchronizationService synchronizationService;
        private readonly IOverlayService _overlayService;
        private readonly IWhatsNewService whatsNewService;
        private readonly IDiaryEntitySynchronization _diarySynchronization;
        private readonly IAuthenticationServiceWrapper _authenticationService;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;
        /// <summary>
        /// Created at the end of the constructor, outside its try block, so it exists even when the
        /// migration setup throws; newCommand shows this same instance every time.
        /// </summary>
        private readonly IBottomSheetViewModel createProfileBottomSheetItem;

        /// <summary>
        /// Everything inside the try block is reported and swallowed so that construction always
        /// completes. The bottom sheet item and the daily sync are set up after that block. Several
        /// services are used only here, inside the background tasks, and are not kept in fields.
        /// </summary>
        public CustomMasterDetailPageViewModel(
            ISynchronizationService synchronizationService,

            IPropertyService propertyService,

            ILoggerFactory loggerFactory,
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository,
            IGlobalStateService globalStateService,
            IBluetoothService bluetoothService,
            IConnectionReferenceRepository connectionReferenceRepository,
            IScheduleService scheduleService,
            IConnectionQualityMonitor connectionQualityMonitor,
            IDiaryStateService diaryStateService,
            IDiaryService diaryService,
            IImageFactory imageFactory,
            IMainThread mainThread,
            IBleFramework bleFramework,
            IReportService reportService,
            IFeatureService featureService,
            IOverlayService overlayService,
            IWhatsNewService whatsNewService,
            IQrService qrService,
            IDiaryEntitySynchronization diarySynchronization,
            IAuthenticationServiceWrapper authenticationService,
            IMaterialFavoriteService materialFavoriteService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine
        ) : base(pageDialogService,
                 navigationStackService, reportService)
        {
            this.synchronizationService = synchronizationService;
            this.globalStateService = globalStateService;
            _machineProfileRepository = machineProfileRepository;
            _propertyService = propertyService;
            // The logger must be assigned before the try block, because its catch handler logs
            // through it.
            this.logger = loggerFactory.CreateLogger(this);
            this.diaryStateService = diaryStateService;
            this.imageFactory = imageFactory;
            this.mainThread = mainThread;
            _overlayService = overlayService;
            this.whatsNewService = whatsNewService;
            _diarySynchronization = diarySynchronization;
            _authenticationService = authenticationService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            
            try
            {
                // Subscribed for the life of the view model; OnRemovedFromViewStack removes this
                // handler again.
                globalStateService.MachineQrDeleted += OnMachineQrDeleted;

                connectionQualityViewModel = new ConnectionQualityViewModel(featureService:         featureService,
                                                                            connectionReferenceRepository: connectionReferenceRepository,
                                                                            qualityMonitor:         connectionQualityMonitor,
                                                                            bluetoothService:       bluetoothService,
                                                                            bleFramework:           bleFramework,
                                                                            loggerFactory:          loggerFactory);

                // country is the first space-separated word of the culture's display name, and
                // language is the part of the IETF tag before the first hyphen. For example,
                // "en-GB" gives language "en".
                var country = CultureInfo.CurrentCulture.DisplayName.Split(' ')[0];
                var language = CultureInfo.CurrentCulture.IetfLanguageTag.Split('-')[0];
                var countryShort = "de";
                try
                {
                    // For "en-GB" this yields "gb". A neutral tag such as "de" has no second part,
                    // so the index throws; that error is reported and countryShort keeps its
                    // default of "de".
                    countryShort = CultureInfo.CurrentCulture.IetfLanguageTag.Split('-')[1].ToLowerInvariant();
                }
                catch (Exception e)
                {
                    ReportService.SendCrashReport(e);
                }

                // Runs in the background and is not awaited by the constructor. It writes a
                // default user setting only when the "logged_in" property has never been stored,
                // and then stores that flag so the step is skipped on later starts.
                Task.Run(async () =>
                {
                    if (!propertyService.CheckPropertyExist("logged_in"))
                    {
		                var setting = new UserSetting
		                {
			                OnlyWifi = false,
			                FilterActive = true,
			                CountryFilter = new List<string> { countryShort },
			                Country = country,
			                Language = language,
			                DeviceId = Guid.NewGuid().ToString(),
		                };
                        // Replaces the single-entry list set in the initializer with the list
                        // derived from countryShort.
                        setting.CountryFilter = countryShort.GetNeighborsForCountry();
                        setting.FilterActive = true;
                        await _propertyService.StoreUserSetting(setting);
                        await _propertyService.StoreBoolValue("logged_in", true);
                    }
                });

                // One-time migration that fills every empty disc publicName from the disc's name
                // and saves each profile. The flag is stored only after all profiles are saved, so
                // an interrupted run repeats on the next start. Repeating it is harmless, because
                // names that are already filled are left alone.
                if (!propertyService.LoadBoolValue("re_struct_discs"))
                {
                    Task.Run(async () =>
                    {
                        var machineProfiles = await machineProfileRepository
                                                    .GetMachineProfiles()
                                                    .ConfigureAwait(false);
                        foreach (var profile in machineProfiles)
                        {
                            foreach (var disc in profile.spreader.discs)
                            {
                                if(string.IsNullOrEmpty(disc.publicName))
                                    disc.publicName = disc.name;
                            }

                            await machineProfileRepository
                                .UpdateProfile(profile)
                                .ConfigureAwait(false);
                        }

                        await _propertyService.StoreBoolValue("re_struct_discs", true)
                            .ConfigureAwait(false);
                    });
                }

                // One-time migration that gives every entry in mobileTestKitTests a freshly
                // generated LiteDB ObjectId string. It covers every diary, deleted ones included,
                // and writes each diary back through the diary state service before the flag is
                // stored.
                if (!propertyService.LoadBoolValue("swap_histo_id"))
                {
                    Task.Run(async () =>
                    {
                        var diaries = diaryService.GetDiaries(includeDeleted: true);
                        foreach (var diary in diaries)
                        {
                            foreach (var elementinner in diary.mobileTestKitTests)
                            {
                                elementinner.id = LiteDB.ObjectId.NewObjectId().ToString();
                            }
                            diaryStateService.UpdateDiary(diary);
                        }

                        await _propertyService.StoreBoolValue("swap_histo_id", true);
                    });
                }

                // One-time migration for profiles whose machine type is "ZAX", compared
                // case-insensitively. When limiter is not true, borderSpreadDisc is switched on.
                // Every diary whose embedded profile id matches (ordinal, ignoring case) then
                // receives the updated profile object. Every ZAX profile is saved either way.
                if (!propertyService.LoadBoolValue("re_struct_zax")) {
                    Task.Run(async () =>
                    {
                        var machineProfiles = await machineProfileRepository
                                                    .GetMachineProfiles()
                                                    .ConfigureAwait(false);
                        foreach (var profile in machineProfiles.Where(x => x.spreader.machineType.Equals("ZAX", StringComparison.OrdinalIgnoreCase)!)) {
                            if (profile.spreader.configuration.limiter != true) {
                                profile.spreader.configuration.borderSpreadDisc = true;
                                var diaries = diaryService.GetDiaries(includeDeleted: true).Where(x => x.machineProfile.id.Equals(profile.id, StringComparison.OrdinalIgnoreCase));
                                foreach (var diary in diaries) {
                                    diary.machineProfile = profile;
                                    diaryStateService.UpdateDiary(diary);
                                }
                            }

                            await machineProfileRepository
                                .UpdateProfile(profile)
                                .ConfigureAwait(false);
                        }

                        await _propertyService.StoreBoolValue("re_struct_zax", true)
                            .ConfigureAwait(false);
                    });
                }

                if (!propertyService.LoadBoolValue("removed_ii")) {
                    // On a first start the setting may not be stored yet: the task above writes
                    // it, without "ii". Only a changed setting is stored back.
                    var setting = propertyService.LoadUserSetting();
                    if (setting?.CountryFilter?.Any(x => x.Equals("ii")) == true) {
                        setting.CountryFilter.Remove("ii");
                        propertyService.StoreUserSetting(setting);
                    }
                    // The flag is stored whether or not "ii" was found, so later starts skip this
                    // check once the flag is written.
                    propertyService.StoreBoolValue("removed_ii", true);
                }

                // Picks up a QR code left in Preferences. The first 20 characters are passed as
                // the data-sheet key, together with the type detected from the whole string. The
                // preference is removed only after the sync call returns, so a sync that throws
                // leaves the code in place for the next start. A stored code shorter than 20
                // characters makes Substring throw.
                Task.Run(async () =>
                {
                    var qrCode = Preferences.Get("qr_code", null);
                    if (qrCode != null)
                    {
                        await qrService.SyncDataSheet(qrCode.Substring(0, 20), qrCode.CheckStringForQrType());
                        Preferences.Remove("qr_code");
                    }
                }); 

                // One-time step that deletes all material favorites and then stores the
                // "broken_mf" flag.
                Task.Run(async () =>
                {
                    if (!propertyService.LoadBoolValue("broken_mf"))
                    {
                        await materialFavoriteService.RemoveAll();
                        await propertyService.StoreBoolValue("broken_mf", true);
                    }
                });

                // Only a faulted cleanup is reported, and it is reported with a generic exception
                // rather than the task's own one.
                PropertyMigrationService.CleanUpCorruptedMaterialFavorites(materialFavoriteService, propertyService)
                                        .ContinueWith(task =>
                                                      {
                                                          if (task.IsFaulted)
                                                          {
                                                              ReportService.SendCrashReport(new Exception("Migration of corrupted material favorites run into an error"));
                                                          }
                                                      });
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception while constructing viewmodel");

                ReportService.SendCrashReport(e);
            }

            createProfileBottomSheetItem = new
                CreateProfileBottomSheetViewModel(pageDialogService, navigationStackService, ReportService);


            // Starts without awaiting. TriggerDailySync catches its own errors, so only faults
            // that escape that handling reach HandleTaskFailure.
            TriggerDailySync().ContinueWith(HandleTaskFailure, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Starts as an empty list so that Items.Any and Items.Count in the commands work before
        /// the first LoadProfiles completes.
        /// </summary>
        private IEnumerable<MachineProfileItemViewModel> _items = new List<MachineProfileItemViewModel>();
        private int _currentIndex;
        /// <summary>
        /// Guards loadInProgress, so that only one LoadProfiles run is active at a time.
        /// </summary>
        private readonly object loadProfileLock = new ();
        /// <summary>
        /// Guards isInitializing across overlapping OnNavigatedTo calls.
        /// </summary>
        private readonly object initializingLock = new ();
        private bool isSynchronizing;
        private double synchronizationProgress;
        /// <summary>
        /// Subscription to the current sync context's progress stream; Observe disposes it and
        /// replaces it when a new context arrives.
        /// </summary>
        private IDisposable contextObservable;
        private bool loadInProgress;
        private bool isInitializing;

        /// <summary>
        /// Set in OnNavigatedTo before InitializeMenuItems runs, which reads it to choose between
        /// the Login and Logout entries.
        /// </summary>
        private User currentUser;

        /// <summary>
        /// Declared async void, so all failures are caught inside the method and sent as crash
        /// reports; none reach the navigation caller.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var initializing = false;
            try
            {
                // A navigation that arrives while initialization is still running returns at once.
                // Only the call that set the flag resets it in the finally block below, so a later
                // navigation cannot start initialization again while the first one is running.
                lock(initializingLock)
                {
                    if(isInitializing)
                    {
                        return;
                    }

                    isInitializing = initializing = true;
                }

                navigationStackService.ClearStack();

                // Awaited before the menu is built, because InitializeMenuItems reads currentUser.
                currentUser = await _authenticationService.GetUserAsync();
                // Menu and profiles load concurrently. LoadProfiles has its own guard, so if an
                // event-driven load is already running, this call returns without reloading.
                await Task.WhenAll(InitializeMenuItems(),
                                   LoadProfiles());

                // Shown only after both the menu and the profiles have finished loading.
                await whatsNewService.ShowIfNecessary()
                                     .ConfigureAwait(false);
            }
            catch(Exception e)
            {
                ReportService.SendCrashReport(e);
            }
            finally
            {
                lock(initializingLock)
                {
                    if(initializing)
                        isInitializing = false;
                }
            }
        }

        /// <summary>
        /// True only strictly between 0 and 1. The reset value 0 and a finished value of 1.0 both
        /// read as false, while any reported progress is at least 0.05 (see
        /// OnSynchronizationProgress) and so reads as true.
        /// </summary>
        public bool IsSynchronizing
        {
            get
            {
                var syncProgress = SynchronizationProgress;
                return 0 < syncProgress && syncProgress < 1;
            }
        }

        public double SynchronizationProgress
        {
            get => synchronizationProgress;
            // The write is posted to the main thread, so the backing field changes only when that
            // action runs. A read straight after the set from a background thread may still return
            // the old value. IsSynchronizing is raised as well, since it is derived from this
            // value.
            private set
            {
                mainThread.BeginInvokeOnMainThread(() =>
                                                   {
                                                       SetProperty(ref synchronizationProgress, value);
                                                       RaisePropertyChanged(nameof(IsSynchronizing));
                                                   });
            }
        }

        /// <summary>
        /// Replaced by a new list in InitializeMenuItems. The change notification is raised only
        /// after the whole list is filled.
        /// </summary>
        public IList<CustomMenuItem> MenuItems { get; private set; }

        /// <summary>
        /// Negative values are ignored. Otherwise the index is stored, and the matching profile id
        /// is persisted so that LoadProfiles can restore the selection on the next start.
        /// </summary>
        public int CurrentIndex
        {
            get => _currentIndex;
            set
            {
                if (value < 0)
                {
                    return;
                }

                SetProperty(ref _currentIndex, value);

                // The last index is excluded, because LoadProfiles always appends an extra item
                // there. With 3 profiles plus that item (4 items), indices 0 to 2 persist their id
                // and index 3 persists nothing.
                if (Items?.Count() > 0 && value < Items.Count() - 1)
                {
                    //current id will be stored permanently, so it is restored at the start of the app
                    var id = Items?.ElementAtOrDefault(value)?.id;
                    if (id != null)
                    {
                        _propertyService?.StoreProfiles(id);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates Items on each read. It is re-raised from the Items setter.
        /// </summary>
        public int ItemCount => Items.Count();

        public IEnumerable<MachineProfileItemViewModel> Items
        {
            get => _items;
            private set
            {
                // SetProperty returns true only when the reference changed, so ItemCount is
                // notified only in that case.
                if (SetProperty(ref _items, value))
                {
                    RaisePropertyChanged(nameof(ItemCount));
                }
            }
        }

        public ImageSource logoSource => NamedResource.MiscIcon("myspreader_logo");

        public ImageSource streuVorgangSource => NamedResource.ButtonIcon("icon_streuer_gross");

        /// <summary>
        /// Built in the constructor. Its events are unregistered in OnRemovedFromViewStack.
        /// </summary>
        public ConnectionQualityViewModel connectionQualityViewModel { get; }

        public ImageSource duengerSucheSource => NamedResource.ButtonIcon("icon_duenger_gross");

        public ImageSource optimizeSource => NamedResource.ButtonIcon("icon_optimieren");

        /// <summary>
        /// Like the other command properties below, each read of this expression-bodied property
        /// creates a new command instance.
        /// </summary>
        public Command bleSettingCommand => new (async () => {
                await NavigateTo("BluetoothPage").ConfigureAwait(true);
            });

        /// <summary>
        /// Runs the tapped item's action. If the item or its action is null, the awaited value is
        /// null; awaiting it throws and lands in the catch, which shows the unknown-error dialog.
        /// </summary>
        public AsyncCommand<CustomMenuItem> MenuItemSelectedCommand =>
            new (async item => {
                     try
                     {
                         await item?.ItemTappedAction();
                     }
                     catch (Exception e)
                     {
                         logger.LogDebug("Error : {time} || Error occured in {this.GetType().Name} || Error-Message: {message} || Stacktrace: {stacktrace}", DateTime.Now, e.Message, e.StackTrace);
                         await _overlayService.ShowOverlay(
                             new DefaultDialogViewModel(AppResources.DisplayAlertError,
                                                        AppResources.Errors_Unknown,
                                                        null,
                                                        null,
                                                        null,
                                                        null,
                                                        null,
                                                        null,
                                                        null,
                                                        AppResources.DisplayAlertOk,
                                                        new OverlayCommand(closeType:
                                                                           OverlayCloseType.CLOSE_AFTER),
                                                        null,
                                                        false));
                     }
                 });

        /// <summary>
        /// Shows the shared profile-creation bottom sheet. Failures are only logged at debug level,
        /// with no message to the user.
        /// </summary>
        public ICommand newCommand =>
            new AsyncRelayCommand(async () =>
                                  {
                                      try
                                      {
                                          await _overlayService.ShowOverlay(createProfileBottomSheetItem).ConfigureAwait(true);
                                      }
                                      catch (Exception e)
                                      {
                                         logger.LogDebug("Error : {time} || Error occured in MachineProfile LoadUp, DiaryPage || Error-Message: {message} || Stacktrace: {stacktrace}", DateTime.Now, e.Message, e.StackTrace);
                                      }
                                  });

        public Command streuVorgangCommand =>
            new (async () =>
                 {
                     try
                     {
                         // Invoking newCommand through ICommand.Execute starts the bottom sheet
                         // without waiting for it, and the return ends this command.
                         if (!Items.Any(i => i.machineAvailable))
                         {
                             //there is no machine profile -> redirect immediately to machine profile creation
                             newCommand?.Execute(null);
                             return;
                         }

                         var navParameters = new NavigationParameters();

                         // Adds "diary" as the navigation parent to a fresh parameter set before
                         // opening the diary overview.
                         await NavigateTo("DiaryOverviewPage", NavigationParameterService.AddOrUpdateNavigationParent(navParameters, "diary")).ConfigureAwait(true);
                     }
                     catch (Exception e)
                     {
                         logger.LogDebug("Error : {time} || Error occured in MachineProfile LoadUp, DiaryPage || Error-Message: {errormessage} || Stacktrace: {stacktrace}", DateTime.Now, e.Message, e.StackTrace);
                     }
                 });

        public ICommand MenuItemTapCommand => new AsyncRelayCommand<LegalTextType>(async type => {
                                                         try
                                                         {
                                                             // Records the tapped legal text type under TEXT_TYPE
                                                             // in the inherited parameters before navigating to
                                                             // LegalTextPage.
                                                             parameters = parameters.AddOrUpdateParameter("TEXT_TYPE",
                                                                                                          type);
                                                             await NavigateTo("LegalTextPage").ConfigureAwait(true);
                                                         }
                                                         catch (Exception e)
                                                         {
                                                             logger.LogDebug("Error : {time}|| Error occured in OpenUrl, CustomMasterDetailPageViewModel || Error-Message: {message} || Stacktrace: {stacktrace}", DateTime.Now, e.Message, e.StackTrace);
                                                         }
                                                     });

        public Command optimizationCommand
            => new (
                async () =>
                {
                    try
                    {
                        // Uses the same no-machine guard as the diary command, but falls through
                        // to the else branch instead of returning early.
                        if (!Items.Any(i => i.machineAvailable))
                        {
                            //there is no machine profile -> redirect immediately to machine profile creation
                            newCommand?.Execute(null);
                        }
                        else
                        {
                            await NavigateTo("ChooseOptimizationPage");
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogDebug("Error : {time} || Error occured in MachineProfile LoadUp, DiaryPage || Error-Message: {message} || Stacktrace: {stacktrace}", DateTime.Now, e.Message, e.StackTrace);
                    }
                });

        public Command duengerSucheCommand => new (async () => {
                                                       try {
                                                           if (!Items.Any(i => i.machineAvailable)) {
                                                               //there is no machine profile -> redirect immediately to machine profile creation
                                                               newCommand?.Execute(null);
                                                           }
                                                           else {
                                                               // The "material" value under nav_param is passed to
                                                               // MaterialChooserPage.
                                                               var navParameters = new NavigationParameters {
                                                                   {"nav_param", "material"},
                                                               };
                                                               await NavigateTo("MaterialChooserPage", navParameters);
                                                           }
                                                       } catch (Exception e) {
                                                           logger.LogDebug("Error : {time} || Error occured in MachineProfile LoadUp, DiaryPage || Error-Message: {message} || Stacktrace: {stacktrace}", DateTime.Now, e.Message, e.StackTrace);
                                                       }
                                                   });


        public Command tapEditCommand => new(
            async () =>
            {
                // Runs only when CurrentIndex lies inside Items. Items whose profile is null do
                // not navigate.
                if (CurrentIndex < Items.Count() && CurrentIndex >= 0)
                {
                    var profile = Items?.ElementAtOrDefault(CurrentIndex)?.profile;
                    if (profile != null)
                    {
                        // The profile is handed to the state machine before navigation, so the
                        // edit page can read it from there. With Prism, the leading slash makes
                        // this an absolute navigation that replaces the navigation stack.
                        _currentMachineProfileStateMachine.SetProfile(profile);
                        await NavigateTo("/EditMachineOverviewPage");
                    }
                }
            });

        /// <summary>
        /// Builds the side menu with ids 0 to 3. The History entry (id 1) is added only when the
        /// diary service yields at least one carousel entry, so the ids can skip 1. The last entry
        /// is Login when no user was loaded, and Logout otherwise.
        /// </summary>
        private async Task InitializeMenuItems()
        {
            MenuItems = new List<CustomMenuItem>();

            MenuItems.Add(new CustomMenuItem
            {
                Id = 0,
                Title = AppResources.MachineOverviewPagePageTitle,
                ItemTappedAction = async () =>
                {
                    await NavigateTo("MachineOverviewPage");
                },
                Icon = NamedResource.Icon("icon_menu_maschinen"),
            });

            // Only the presence of an entry matters here; the carousel entries themselves are not
            // kept.
            var isAnythingInHistory = await diaryStateService
                .ConvertDiaryListToCarouselList(false, true, false)
                .AnyAsync();
            
            if (isAnythingInHistory)
            {
                MenuItems.Add(new CustomMenuItem
                {
                    Id = 1,
                                  Title = AppResources.History,
                                  ItemTappedAction = async () => {
                        await NavigateTo("DiaryHistoryPage");
                    },
                                  Icon = NamedResource.Icon("icon_menu_historie"),
                });
            }

            MenuItems.Add(new CustomMenuItem
            {
                Id = 2,
                Title = AppResources.Settings,
                ItemTappedAction = async () => {
                    await NavigateTo("SettingsPage");
                },
                Icon = NamedResource.Icon("icon_menu_einstellungen"),
            });
            if (currentUser == null) {
                MenuItems.Add(new CustomMenuItem
                {
                    Id = 3,
                    Title = AppResources.Login,
                    ItemTappedAction = async () => {
                        await NavigateTo("LoginPage");
                    },
                    Icon = ResourceLoader.LoginIcon
                });
            }
            else {
                MenuItems.Add(new CustomMenuItem
                {
                    Id = 3,
                    Title = AppResources.Logout,
                    ItemTappedAction = async () => {
                        // The logout call is not awaited before the navigation to LoginPage.
                        _authenticationService.Logout();
                        await NavigateTo("LoginPage");
                    },
                    Icon = ResourceLoader.LogoutIcon
                });
            }

            RaisePropertyChanged(nameof(MenuItems));
        }

        /// <summary>
        /// Reloads the carousel after a machine QR is deleted. The load is not awaited, and any
        /// fault goes to HandleTaskFailure.
        /// </summary>
        private void OnMachineQrDeleted(object sender, EventArgs e)
        {
            LoadProfiles().ContinueWith(HandleTaskFailure, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Lade die Profile aus dem persistenten Speicher
        /// </summary>
        public async Task LoadProfiles()
        {
            try
            {
                // A call that finds a load already running returns at once; its request is
                // dropped, not queued. That early return leaves the method entirely, so it skips
                // the reset at the end and cannot clear the running call's flag.
                lock(loadProfileLock)
                {
                    if(loadInProgress)
                    {
                        return;
                    }

                    loadInProgress = true;
                }

                var allMachineProfiles = await _machineProfileRepository
                    .GetMachineProfiles()
                    .ConfigureAwait(false);

                var itemViewModels =
                    allMachineProfiles
                        .Select(profile => new MachineProfileItemViewModel(profile, true, imageFactory))
                        .ToList();
                // The extra item is always appended last, after every stored profile; CurrentIndex
                // relies on this position.
                itemViewModels.Add(new MachineProfileItemViewModel());

                // The stored id written by the CurrentIndex setter. When it is missing, or matches
                // no item, the selection falls back to index 0.
                var currentId = _propertyService?.LoadProfiles();
                var selectedIndex = 0;

                if (!string.IsNullOrEmpty(currentId))
                {
                    // Compares with the invariant culture. For example, if the stored id equals
                    // that of the third profile, selectedIndex becomes 2.
                    bool hasCurrentMachineId(MachineProfileItemViewModel m)
                    {
                        return m?.id?.Equals(currentId, StringComparison.InvariantCulture) ?? false;
                    }

                    var machineProfile = itemViewModels.FirstOrDefault(hasCurrentMachineId);
                    if (machineProfile != null)
                    {
                        selectedIndex = itemViewModels.IndexOf(machineProfile);
                    }
                }
                
                // Both properties raise change notifications, so they are set on the main thread.
                // Items is assigned first so that the CurrentIndex setter checks against the new
                // list, and that setter then persists the selected id again.
                await mainThread.InvokeOnMainThreadAsync(() =>
                                                         {
                                                             Items = itemViewModels;

                                                             CurrentIndex = selectedIndex;
                                                         });
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception while loading profiles");
            }

            // Reached only by the call that set the flag. Exceptions are handled by the catch
            // above, so the flag is cleared after every run that got past the guard.
            lock(loadProfileLock)
            {
                loadInProgress = false;
            }
        }

        /// <summary>
        /// Detaches the handler subscribed in the constructor; the sync context handler is detached
        /// separately, in TriggerDailySync's finally block.
        /// </summary>
        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();

            globalStateService.MachineQrDeleted -= OnMachineQrDeleted;

            connectionQualityViewModel.UnregisterEvents();
        }

        private async Task TriggerDiarySync()
        {
            var context = DiarySynchronizationContext.Create();

            logger.LogDebug("triggering diary sync");

            // The token's source is not stored, so nothing here can cancel this diary sync.
            await _diarySynchronization
                .Perform(context,
                         new CancellationTokenSource().Token);
        }

        /// <summary>
        /// Resets progress to 0 and subscribes to context changes before the sync starts, so a
        /// context created during the run is observed. After the run, only the first recorded
        /// failure is shown, and exceptions go to the same dialog. The finally block resets
        /// progress and unsubscribes on every path. Because of ConfigureAwait(false), the
        /// continuation may run off the main thread; the SynchronizationProgress setter marshals
        /// the write back.
        /// </summary>
        public async Task TriggerDailySync()
        {
            try
            {
                logger.LogDebug("triggering daily sync");

                SynchronizationProgress                    =  0.0;
                synchronizationService.CurrentContextHasChanged += OnSyncContextHasChanged;

                await synchronizationService
                      .TriggerSynchronizationAsync()
                      .ConfigureAwait(false);

                if(synchronizationService.CurrentContext != null &&
                   synchronizationService.CurrentContext.HasFailures)
                {
                    await HandleSyncFailure(synchronizationService.CurrentContext.Failures.First())
                        .ConfigureAwait(false);
                }
            }
            catch(Exception e)
            {
                await HandleSyncFailure(e)
                    .ConfigureAwait(false);
            }
            finally
            {
                SynchronizationProgress                        =  0.0;
                synchronizationService.CurrentContextHasChanged -= OnSyncContextHasChanged;
            }
        }

        private void OnSyncContextHasChanged(object sender, ContextChangedEventArgs args)
        {
            // Null contexts are ignored, and the previous subscription stays active.
            if(args.Context != null)
            {
                Observe(args.Context);
            }
        }

        private void Observe(IContext context)
        {
            // The old subscription is disposed first, so progress comes from only one context at a
            // time.
            if(contextObservable != null)
            {
                contextObservable.Dispose();
            }

            if(context != null)
            {
                contextObservable = context.Observe(new Observer<Result<PercentProgress, Exception>>(OnSynchronizationProgress));
            }
        }

        private async Task HandleSyncFailure(Exception e)
        {
            // An HttpRequestException is shown with the connection-warning text; every other
            // exception gets the generic sync error text.
            var messageText = e is HttpRequestException ? AppResources.ScanDataSheetWarningConnection : AppResources.SyncTextError;

            await _overlayService.ShowOverlay(new DefaultDialogViewModel(AppResources.DisplayAlertError,
                                                                   messageText,
                                                                   null,
                                                                   AppResources.DisplayAlertOk,
                                                                   new OverlayCommand(closeType:
                                                                       OverlayCloseType
                                                                           .CLOSE_AFTER),
                                                                   null,
                                                                   null,
                                                                   null,
                                                                   null,
                                                                   null,
                                                                   null,
                                                                   null,
                                                                   true))
                                 .ConfigureAwait(false);
        }

        private void OnSynchronizationProgress(Result<PercentProgress, Exception> progress)
        {
            if(progress.IsSuccess)
            {
                // Values of 0.05 or below are raised to 0.05 so that any reported progress,
                // including 0, makes IsSynchronizing true. For example, 0 becomes 0.05, 0.4 stays
                // 0.4, and 1.0 stays 1.0, which reads as not synchronizing. Results that are not a
                // success are ignored.
                SynchronizationProgress = (progress.GetValue().Value <= 0.05) ? 0.05 : progress.GetValue().Value;
            }
        }

        private void HandleTaskFailure(Task task)
        {
            // Each inner exception is reported with the "syncfailure" tag, even when the fault
            // comes from the profile reload in OnMachineQrDeleted. Returning true marks every
            // exception as handled, so Handle does not rethrow.
            task.Exception?.Handle(exception =>
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("syncfailure", "sync from homepage has run into an error");

                ReportService.SendCrashReport(exception, parameters);

                return true;
            });
        }
    }
}
