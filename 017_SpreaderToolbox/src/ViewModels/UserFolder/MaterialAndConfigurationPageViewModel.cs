/*
 * Lists the stored material and configuration keys and lets the user inspect, delete or re-sync
 * one. OnNavigatedTo and deletion both call LoadLists, which fetches the two lists away from the
 * UI thread and then replaces the bound collections and visibility flags on the main thread.
 * Tapping an item sets CurrentKeyObject. The code then resolves related names from the first 20
 * characters of its key: app filter names for duengerempfehlung keys, otherwise a machine type.
 * The detail view opens only when that lookup succeeds. Every detail command reads
 * CurrentKeyObject, so closing and deleting clear it again. Re-sync is skipped while the global
 * sync state is Downloading or Processing.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Nito.AsyncEx;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.System;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using KeyObject = SpreaderToolbox.Models.Intern.KeyObject;

namespace SpreaderToolbox.ViewModels.UserFolder
{
    public class MaterialAndConfigurationPageViewModel : BaseViewModel
    {
        private readonly IKeyService keyService;
        private readonly IAppFilterElementService appFilterElementService;
        private readonly IMachineTypeModelService machineTypeModelService;
        private readonly IGlobalStateService globalStateService;
        private readonly IConnectionService connectionService;
        private readonly IPropertyService propertyService;

        private bool materialsVisible;
        private bool configurationsVisible;
        private bool detailVisible;
        /// <summary>
        /// LoadLists sets this together with materialsVisible, but ExpandMaterialsCommand toggles
        /// only materialsVisible.
        /// </summary>
        private bool materialElementVisible;
        /// <summary>
        /// configurationsVisible is never set by LoadLists, only toggled by
        /// ExpandConfigurationsCommand, while this flag follows whether configuration keys exist.
        /// </summary>
        private bool configurationElementVisible;
        /// <summary>
        /// Set by HandleItemTappedAsync: true for duengerempfehlung keys, false for all others.
        /// </summary>
        private bool isMaterial;
        /// <summary>
        /// True while ReSyncCommand runs a key sync, and reset in its finally block.
        /// </summary>
        private bool isSyncing;
        private KeyObject currentKeyObject;
        private ObservableCollection<string> appFilterNames;
        private ObservableCollection<KeyObject> materialKeys;
        private ObservableCollection<KeyObject> configurationKeys;

        public MaterialAndConfigurationPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService, INavigationStackService nacNavigationStackService,
            IKeyService keyService,
            IAppFilterElementService appFilterElementService, IMachineTypeModelService machineTypeModelService,
            IGlobalStateService globalStateService, IConnectionService connectionService,
            IPropertyService propertyService) : base(navigationService, pageDialogService, nacNavigationStackService)
        {
            this.keyService = keyService;
            this.appFilterElementService = appFilterElementService;
            this.machineTypeModelService = machineTypeModelService;
            this.globalStateService = globalStateService;
            this.connectionService = connectionService;
            this.propertyService = propertyService;
        }

        public ImageSource InfoSource => NamedResource.MiscIcon("icon_hinweis");
        public bool MaterialsVisible
        {
            get => materialsVisible;
            set => SetProperty(ref materialsVisible, value);
        }

        public bool ConfigurationsVisible
        {
            get => configurationsVisible;
            set => SetProperty(ref configurationsVisible, value);
        }

        public bool DetailVisible
        {
            get => detailVisible;
            set => SetProperty(ref detailVisible, value);
        }

        public bool MaterialElementVisible
        {
            get => materialElementVisible;
            set => SetProperty(ref materialElementVisible, value);
        }

        public bool ConfigurationElementVisible
        {
            get => configurationElementVisible;
            set => SetProperty(ref configurationElementVisible, value);
        }

        public bool IsMaterial
        {
            get => isMaterial;
            set => SetProperty(ref isMaterial, value);
        }

        public ObservableCollection<KeyObject> MaterialKeys
        {
            get => materialKeys;
            set => SetProperty(ref materialKeys, value);
        }

        public ObservableCollection<KeyObject> ConfigurationKeys
        {
            get => configurationKeys;
            set => SetProperty(ref configurationKeys, value);
        }

        public KeyObject CurrentKeyObject
        {
            get => currentKeyObject;
            set => SetProperty(ref currentKeyObject, value);
        }

        public ObservableCollection<string> AppFilterNames
        {
            get => appFilterNames;
            set => SetProperty(ref appFilterNames, value);
        }

        public string PageTitle => AppResources.MaterialAndConfiguration;
        public bool IsSyncing
        {
            get => isSyncing;
            set => SetProperty(ref isSyncing, value);
        }

        public ImageSource LeftImageSource => NamedResource.Icon("icon_arrow_back");
        public ImageSource MaterialsSource => NamedResource.Icon("icon_duenger");
        public ImageSource ConfigurationSource => NamedResource.Icon("icon_konfiguration");
        public ImageSource QrSource => NamedResource.ButtonIcon("icon_qrcode_gross");
        public ImageSource HintSource => NamedResource.MiscIcon("icon_hinweis");
        
        #region Commands

        /// <summary>
        /// Like the other command properties, this one builds a new Command on every read.
        /// </summary>
        public Command LeftImageCommand => new Command(async () => { await NavigateBack(); });

        public Command ExpandMaterialsCommand => new Command(() => { MaterialsVisible = !MaterialsVisible; });

        public Command ExpandConfigurationsCommand => new Command(() => { ConfigurationsVisible = !ConfigurationsVisible; });

        public Command ScanQrCommand => new Command(async () =>
        {
            // config_page tells the scanner page it was opened from here; the value is always
            // true.
            parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "config_page", true);
            await NavigateTo("ScannerPage");
        });

        public Command<object> ItemTappedCommand =>
            new Command<object>(sender =>
            {
                // The as cast gives null for anything that is not a KeyObject, so the detail
                // lookup then runs with a null CurrentKeyObject.
                CurrentKeyObject = sender as KeyObject;
                // Not awaited. The continuation runs off the UI thread, so DetailVisible is set on
                // the main thread. If the lookup fails, the detail stays closed and the exception
                // is not shown.
                HandleItemTappedAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        MainThread.BeginInvokeOnMainThread(() => DetailVisible = true);
                });
            });

        private async Task HandleItemTappedAsync()
        {
            // The null-conditional plus ?? false sends a null CurrentKeyObject, and every other
            // key type, to the machine type branch.
            if (CurrentKeyObject?.keyType.Equals("duengerempfehlung") ?? false)
            {
                var profiles = propertyService.LoadProfiles();

                // Matches filter elements whose sharedKeys contain the first 20 characters of the
                // key. Substring throws if the key is shorter than 20 characters, which faults the
                // task so the detail never opens.
                var appFilterElements = await appFilterElementService.GetAppFilterElements(
                    profiles,
                    x => x.sharedKeys.Contains(
                        CurrentKeyObject.key.Substring(0,
                            20)));

                // Replaces the whole collection rather than editing it, so the binding sees one
                // property change.
                AppFilterNames = new ObservableCollection<string>(
                    appFilterElements.Select(x => x.name)
                        .ToList());
                IsMaterial = true;
            }
            else
            {
                // Takes the first machine type whose SharedKeys contain the same 20-character
                // prefix. A null SharedKeys counts as no match.
                var machineTypeSetEnhanced = (await machineTypeModelService.GetAllMachineTypes().ConfigureAwait(true)).FirstOrDefault(x =>
                    x.SharedKeys?.Contains(CurrentKeyObject.key.Substring(0, 20)) ?? false);
                // When no machine type matches, the list holds a single null entry instead of
                // being empty.
                AppFilterNames =
                    new ObservableCollection<string>(new List<string>()
                        { machineTypeSetEnhanced?.machineType.type });
                IsMaterial = false;
            }
        }

        public Command CloseModalCommand => new Command(() =>
        {
            // Clearing the selection here means a later tap always starts from a fresh
            // CurrentKeyObject.
            CurrentKeyObject = null;
            DetailVisible = false;
        });

        public Command DeleteCommand => new Command(() =>
        {
            // Ignore from Nito.AsyncEx discards the task, so the command returns at once and any
            // exception is not surfaced here.
            HandleDeleteCommandAsync().Ignore();
        });

        private async Task HandleDeleteCommandAsync()
        {
            // A key found in MaterialKeys by full key equality gets data-sheet cleanup. Anything
            // else, including the case where MaterialKeys is null, gets machine-type cleanup.
            if (MaterialKeys?.Any(x => x.key.Equals(
                    CurrentKeyObject
                        .key)) ?? false)
                await keyService.DeleteDependenciesOfDataSheetKeys(
                    CurrentKeyObject.key.Substring(0, 20)).ConfigureAwait(false);
            else
                await keyService.DeleteDependenciesOfMachineTypeKeys(
                    CurrentKeyObject.key.Substring(0, 20)).ConfigureAwait(false);

            // Dependencies are removed first, then the key itself, then the lists are reloaded, so
            // the reload no longer contains the deleted key.
            await keyService.DeleteKeyById(currentKeyObject.id).ConfigureAwait(false);
            await LoadLists().ConfigureAwait(false);

            // After ConfigureAwait(false) this may run on a pool thread, so the bound properties
            // are cleared on the main thread, after LoadLists has queued its own update.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DetailVisible = false;
                CurrentKeyObject = null;
            });
        }

        public Command ReSyncCommand => new Command(
            async () =>
            {
                // Returns true only when the user picks the OK button rather than Cancel.
                var click = await pageDialogService.DisplayAlertAsync(AppResources.Hint,
                    AppResources.QrCodeReSync,
                    AppResources.DisplayAlertOk,
                    AppResources.Cancel);
                if (click)
                {
                    // While a download or processing run is active, the tap does nothing and no
                    // message is shown.
                    if (globalStateService.syncLifecycleState != SyncState.Downloading &&
                        globalStateService.syncLifecycleState != SyncState.Processing)
                        _ = Task.Run(async () =>
                        {
                            if (!connectionService.CheckConnectionState())
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await pageDialogService.DisplayAlertAsync(
                                        AppResources.EasyMixWarning,
                                        AppResources.ScanDataSheetWarningConnection,
                                        AppResources.DisplayAlertOk);
                                });
                            }
                            else
                            {
                                MainThread.BeginInvokeOnMainThread(() => { IsSyncing = true; });

                                try
                                {
                                    // Reads CurrentKeyObject at sync time to choose between
                                    // SyncKeys and SyncConfigKey.
                                    if (CurrentKeyObject.keyType.Equals("duengerempfehlung"))
                                        await keyService.SyncKeys();
                                    else
                                        await keyService.SyncConfigKey();
                                }
                                catch (Exception ex)
                                {
                                    MainThread.BeginInvokeOnMainThread(async () =>
                                    {
                                        await pageDialogService.DisplayAlertAsync(
                                            AppResources.EasyMixWarning,
                                            ex.Message,
                                            AppResources.DisplayAlertOk);
                                    });
                                    // The finally block still resets IsSyncing before this return
                                    // takes effect, and the navigation below is skipped.
                                    return;
                                }
                                finally
                                {
                                    MainThread.BeginInvokeOnMainThread(() => { IsSyncing = false; });
                                }

                                // Reached only after a successful sync: the detail closes and the
                                // app returns to the home page.
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    DetailVisible = false;
                                    await NavigateHome();
                                });
                            }
                        });
                }
            });

        #endregion

        #region overrides

        public override void OnNavigatedTo(INavigationParameters param)
        {
            base.OnNavigatedTo(param);
            // Started on every arrival without waiting, so the lists fill in once both fetches
            // finish.
            LoadLists().Ignore();
        }

        #endregion

        #region private methods

        private async Task LoadLists()
        {
            // The two lists are fetched one after the other, and ConfigureAwait(false) keeps both
            // fetches off the UI thread.
            var mKeys = await keyService.GetMaterialKeys().ConfigureAwait(false);
            var cKeys = await keyService.GetConfigurationKeys().ConfigureAwait(false);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                MaterialKeys = new ObservableCollection<KeyObject>(mKeys);
                ConfigurationKeys = new ObservableCollection<KeyObject>(cKeys);
                // Both material flags follow the list. For example, three material keys expand the
                // section and show the element, and zero keys hide both.
                if (MaterialKeys.Any())
                    MaterialsVisible = MaterialElementVisible = true;
                else
                    MaterialsVisible = MaterialElementVisible = false;

                // Only the element flag follows the list; ConfigurationsVisible keeps its last
                // value.
                if (ConfigurationKeys.Any())
                    ConfigurationElementVisible = true;
                else
                    ConfigurationElementVisible = false;
            });
        }

        #endregion
    }
}
