/*
 * View model for the user profile page. OnNavigatedTo loads the user setting and the last daily
 * sync date, then rebuilds the country filter list from a fixed set of codes, with enabled ones
 * first. Leaving the page or starting a sync writes the switch states back into the setting
 * through SaveUserSetting and stores it. _userSetting is first assigned in OnNavigatedTo, so the
 * save paths depend on navigation having happened. A hidden tap sequence can also reveal a secret
 * button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MongoDB.Bson;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Models;
using Xamarin.Forms;
using UserSetting = SpreaderToolbox.Core.Models.UserSetting;

namespace SpreaderToolbox.ViewModels.BluetoothFolder
{
    public class UserProfilePageViewModel : BaseViewModel
    {
        /// <summary>
        /// The check is strictly greater-than, so ShowSecretButton turns on at the 11th tap in a
        /// row, not the 10th.
        /// </summary>
        private const int DUMP_DATABASE_SECRET_BUTTON_REQUIREDTAPCOUNT = 10;
        /// <summary>
        /// Largest allowed gap between two taps. A longer pause ends the current sequence.
        /// </summary>
        private static readonly TimeSpan DUMP_DATABASE_SECRET_BUTTON_DELAY = TimeSpan.FromSeconds(3);

        private readonly IPropertyService _propertyService;
        private readonly ISynchronizationService _syncService;
        private UserSetting _userSetting;
        /// <summary>
        /// Created lazily on the first tap and set back to null whenever a sequence ends, whether
        /// by timeout or by success.
        /// </summary>
        private Stopwatch _timer;
        private int _tapCounter;
        private bool _secretButton;
        private string _lastSyncText;

        #region CTOR

        public UserProfilePageViewModel(INavigationService navigationService, IPageDialogService pageDialog, INavigationStackService navigationStackService,
            IPropertyService propertyService, ISynchronizationService syncService) : base(navigationService, pageDialog, navigationStackService)
        {
            _propertyService = propertyService;
            // Back saves the filter before leaving; see Cancel.
            LeftImageCommand = new Command(async () => await Cancel());
            startSyncCommand = new Command(StartSync);
            NavMaterialAndConfigurationCommand = new Command(async () => await NavigateToMaterialAndConfigurationPage());
            _syncService = syncService;
            // Created once per view model. OnNavigatedTo clears and refills it, so revisiting the
            // page does not add duplicates.
            countries = new ObservableCollection<CountryItem>();
        }

        #endregion

        #region ViewModelProperties

        public Command LeftImageCommand { get; set; }
        public Command startSyncCommand { get; set; }

        public Command NavMaterialAndConfigurationCommand { get; set; }

        public bool QrIsVisible
        {
            // Read straight from the FeatureFlags value on each get; nothing on this page changes
            // it.
            get { return FeatureFlags.ARGUS_XT; }
        }

        public bool ShowSecretButton
        {
            get => _secretButton; set => SetProperty(ref _secretButton, value);
        }

        /// <summary>
        /// A new Command is built on every get, but its counter and stopwatch live in fields, so
        /// all instances share one tap sequence. Trace: tap 1 creates and starts the stopwatch,
        /// with counter 1. Each tap within 3 s restarts it and counts, until tap 11 shows the
        /// button and resets the state.
        /// </summary>
        public Command SecretTapCommand => new Command(() =>
        {
            if (_timer == null)
                _timer = new Stopwatch();
            // The gap is checked before counting. A late tap therefore only resets the counter and
            // drops the stopwatch without being counted, and the following tap starts a new
            // sequence.
            if (_timer.Elapsed > DUMP_DATABASE_SECRET_BUTTON_DELAY)
            {
                _tapCounter = 0;
                _timer.Stop();
                _timer = null;
                return;
            }

            if (!_timer.IsRunning)
                _timer.Start();
            else
                _timer.Restart();
            _tapCounter++;
            if (_tapCounter > DUMP_DATABASE_SECRET_BUTTON_REQUIREDTAPCOUNT)
            {
                ShowSecretButton = true;
                _tapCounter = 0;
                _timer.Stop();
                _timer = null;
            }
        });

        public ObservableCollection<CountryItem> countries { get; set; }

        public bool filterActive
        {
            // Returns false until OnNavigatedTo has loaded _userSetting, and the setter silently
            // ignores values until then.
            get { return _userSetting?.FilterActive ?? false; }
            set
            {
                // The setter raises no change notification, which is why OnNavigatedTo calls
                // RaisePropertyChanged for "filterActive" itself.
                if (_userSetting != null)
                    _userSetting.FilterActive = value;
            }
        }

        public ImageSource LeftImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_arrow_back.png");

        public ImageSource UserImage => ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.max_mustermann.png");

        /// <summary>
        /// The licence icons are fixed resources (two check marks and one cross) and are not
        /// computed from any licence data in this class.
        /// </summary>
        public ImageSource AbdrehenLicence => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_haken_klein.png");

        public ImageSource BefuellenLicence => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_haken_klein.png");

        public ImageSource WiegesystemLicence => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_kreuz_klein.png");

        public string UserName => AppResources.UserSettings;

        public string Location => AppResources.SelectedLanguage;

        public string PageTitle => AppResources.Profile;

        public string LastSyncText
        {
            get => _lastSyncText;
            set => SetProperty(ref _lastSyncText, value);
        }
        #endregion

        #region -- Overrides --

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            _userSetting = _propertyService.LoadUserSetting();
            var lastSync = _propertyService.LoadDailySyncDate();
            // Any date before 1 Jan 2000, such as a default DateTime, is shown as "-". Other dates
            // use the "f" format, a long date with a short time in the current culture.
            LastSyncText = lastSync < new DateTime(2000, 1, 1) ? "-" : string.Format("{0:f}", lastSync);
            filterActive = _userSetting.FilterActive;
            countries?.Clear();
            // The codes are sorted, and each is marked enabled if CountryFilter contains it; a
            // null filter marks every code disabled. They are then ordered enabled first,
            // alphabetically within each group. Example: a filter of {"fr","at"} gives at, fr,
            // then ar, au, be and so on.
            foreach (var date in new[] {
                "ar",
                "at",
                "au",
                "be",
                "bg",
                "bih",
                "br",
                "bv",
                "by",
                "ca",
                "ch",
                "cl",
                "cn",
                "cz",
                "de",
                "dk",
                "dz",
                "ee",
                "eg",
                "es",
                "fi",
                "fr",
                "gb",
                "ge",
                "gr",
                "hr",
                "hu",
                "id",
                "ie",
                "ii",
                "il",
                "ir",
                "is",
                "it",
                "jo",
                "jp",
                "kz",
                "lt",
                "lu",
                "lv",
                "ma",
                "mx",
                "my",
                "ne",
                "nl",
                "nn",
                "no",
                "nz",
                "pe",
                "pl",
                "pt",
                "qa",
                "ro",
                "rs",
                "ru",
                "sa",
                "se",
                "si",
                "sk",
                "su",
                "sy",
                "tn",
                "tr",
                "tt",
                "ua",
                "us",
                "uz",
                "ve",
                "za",
                "zm",
                "zw",
            }.OrderBy(x => x)
                .Select(c => new
                {
                    c,
                    active = _userSetting.CountryFilter?.Contains(c) ?? false
                })
                .Select(a => new CountryItem { Country = a.c, Enabled = a.active })
                .ToList()
                .OrderByDescending(x => x.Enabled)
                .ThenBy(x => x.Country))
            {
                // countries is assigned in the constructor, so the null-conditional never skips
                // the add here.
                countries?.Add(date);
            }
            // Notifies the view of filterActive after the reload, because its setter does not
            // notify.
            RaisePropertyChanged("filterActive");
        }
        #endregion


        /// <summary>
        /// The save is awaited before navigating back, so the stored setting is written before the
        /// page is left.
        /// </summary>
        private async Task Cancel()
        {
            await SaveUserSetting();
            await NavigateBack();
        }

        /// <summary>
        /// Copies the switch states back into countryFilter without creating duplicates. Codes that
        /// are not in the list are left untouched. A null countryFilter, which the loader shows as
        /// every country disabled, starts as an empty list.
        /// </summary>
        private async Task SaveUserSetting()
        {
            _userSetting.CountryFilter ??= new List<string>();
            foreach (var date in countries)
            {
                if (date.Enabled)
                {
                    if (!_userSetting.CountryFilter.Contains(date.Country))
                        _userSetting.CountryFilter.Add(date.Country);
                }
                else
                {
                    if (_userSetting.CountryFilter.Contains(date.Country))
                        _userSetting.CountryFilter.Remove(date.Country);
                }
            }

            // ConfigureAwait(false) affects only the rest of this method. Cancel and StartSync
            // await it without ConfigureAwait, so they resume on their own captured context before
            // navigating.
            await _propertyService.StoreUserSetting(_userSetting).ConfigureAwait(false);
        }

        private Task NavigateToMaterialAndConfigurationPage()
        {
            return NavigateTo("MaterialAndConfigurationPage", null);
        }

        /// <summary>
        /// Order matters here. The filter is saved first so the sync sees it, then the sync is
        /// triggered. The current time is stored as the daily sync date as soon as the trigger call
        /// returns, and the app then navigates home.
        /// </summary>
        private async void StartSync()
        {
            await SaveUserSetting();
            _syncService.TriggerSynchronization(SynchronizationModeRequest.DirectSync);
            await _propertyService.StoreDailySyncDate(DateTime.Now).ConfigureAwait(true);
            await NavigateHome();
        }

    }

    /// <summary>
    /// One row of the country list. Neither property calls SetProperty, so changes made from code
    /// after the list is shown are not announced to the view. SaveUserSetting reads Enabled to
    /// rebuild CountryFilter.
    /// </summary>
    public class CountryItem : BindableBase
    {
        public string Country { get; set; }
        public bool Enabled { get; set; }
    }
}
