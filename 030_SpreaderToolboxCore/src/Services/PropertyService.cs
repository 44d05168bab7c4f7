/*
 * Persists app settings, tokens and the signed-in session as JSON strings in the Xamarin.Forms
 * application property dictionary, one key per value. Every typed Store method funnels into
 * SaveAsync<T>, which serializes the value and then saves the whole dictionary; every Load method
 * funnels into Load<T>, which falls back to a supplied default when the key or the application is
 * missing. Sessions are not stored directly: StoreSession copies the Session into SessionModel and
 * UserModel and LoadSession rebuilds it, so both must change together.
 */
namespace SpreaderToolbox.Core.Services
{
    using Selviria.IoM.AppFramework.Authentication.Models;
    using Newtonsoft.Json;
    using SpreaderToolbox.API.Authentication;
    using SpreaderToolbox.Core.Constants;
    using SpreaderToolbox.Core.Models;
    using SpreaderToolbox.Models;
    using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
    using SpreaderToolbox.Models.Intern.EasyCheckModels;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class PropertyService : IPropertyService, IAccessTokenStorage
    {
        private const string PROPERTY_DEVICE_ID = "DeviceId";
        private const string PROPERTY_BLE_DEVICE_ID = "BleDeviceId";
        private const string PROPERTY_ACTUAL_PROFILE = "ActualProfile";
        private const string PROPERTY_RESOLUTION = "Resolution";
        private const string PROPERTY_IMAGE_PROCESSING_SETTING = "ImageProcessingSetting";
        private const string PROPERTY_TOKEN = "Token";
        private const string PROPERTY_DIARY = "RecentDiary";
        private const string PROPERTY_SESSION = "Session";
        private const string PROPERTY_USERSETTING = "Setting";
        private const string PROPERTY_LANGUAGEFILTER = "language_filter";
        private const string PROPERTY_DAILYSYNC = "daily_sync";
        private const string PROPERTY_ONLINEMONITORINGSETTINGS = "OnlineMonitoring";
        private const string PROPERTY_DIARYFILTER = "diary_filter";
        private const string PROPERTY_CRASH_REPORTS = "report_permission";
        private const string PROPERTY_APP_ANALYTICS = "send_app_analytics";
        private const string PROPERTY_BETA_KEY = "app_beta_key";
        /// <summary>
        /// Null while Application.Current is null; Load and the parameterless SaveAsync cope with
        /// that, while SaveAsync&lt;T&gt; and StoreSession require an application.
        /// </summary>
        private IDictionary<string, object>? Properties => Application.Current?.Properties;

        /// <summary>
        /// Writes the whole property dictionary to storage; with no application it completes at
        /// once without writing.
        /// </summary>
        private Task SaveAsync() => Application.Current?.SavePropertiesAsync() ?? Task.CompletedTask;

        /// <summary>
        /// Only string entries are deserialized; a missing key, a non-string entry or a null
        /// dictionary yields defaultValue, while a stored JSON null gives null for reference types
        /// rather than defaultValue. An entry that fails to parse, such as a raw abc written
        /// without JSON quotes, is removed from the in-memory dictionary and defaultValue is
        /// returned.
        /// </summary>
        private T? Load<T>(string name, T? defaultValue = default)
        {
            if (Properties is null)
                return defaultValue;

            try
            {
                if (Properties.TryGetValue(name, out var obj) && obj is string json)
                    return JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {
                // just in case removing data is needed...
                Properties?.Remove(name);
            }
            return defaultValue;
        }

        private Task SaveAsync<T>(string name, T? value)
        {
            // The value is kept as its JSON text, so the string abc is stored as "abc" with
            // quotes; this is what lets Load parse every entry back. The ! assumes an application
            // exists.
            Properties![name] = JsonConvert.SerializeObject(value);
            return SaveAsync();
        }

        public Task StoreDeviceId(string value) => SaveAsync(PROPERTY_DEVICE_ID, value);

        public string LoadDeviceId() => Load<string>(PROPERTY_DEVICE_ID, string.Empty)!;

        public Task StoreBoolValue(string name, bool value) => SaveAsync(name, value);

        public bool LoadBoolValue(string name) => Load(name, false);

        public Task StoreBleDeviceId(string value) => SaveAsync(PROPERTY_BLE_DEVICE_ID, value);

        public string LoadBleDeviceId() => Load<string>(PROPERTY_BLE_DEVICE_ID, string.Empty)!;

        public Task StoreDateTimeValue(string name, DateTime value) => SaveAsync(name, value);

        /// <summary>
        /// An unset date comes back as DateTime.MinValue.
        /// </summary>
        public DateTime LoadDateTimeValue(string name) => Load(name, default(DateTime));

        public Task StoreProfiles(string value) => SaveAsync(PROPERTY_ACTUAL_PROFILE, value);

        public string? LoadProfiles() => Load<string?>(PROPERTY_ACTUAL_PROFILE, null);

        public Task StoreResolution(Rectangle rec) => SaveAsync(PROPERTY_RESOLUTION, rec);

        public Rectangle LoadResolution() => Load(PROPERTY_RESOLUTION, default(Rectangle));

        public Task StoreImageProcessingSettings(ImageProcessingSetting setting) => SaveAsync(PROPERTY_IMAGE_PROCESSING_SETTING, setting);

        /// <summary>
        /// The default setting is built on every call, even when a stored value is found.
        /// </summary>
        public ImageProcessingSetting LoadImageProcessingSetting() => Load(PROPERTY_IMAGE_PROCESSING_SETTING, ImageProcessingSetting.DefaultImageProcessingSetting())!;

        public Task StoreOnlineMonitoringSettings(OnlineMonitoringSettings settings) => SaveAsync(PROPERTY_ONLINEMONITORINGSETTINGS, settings);

        public OnlineMonitoringSettings LoadOnlineMonitoringSettings() => Load(PROPERTY_ONLINEMONITORINGSETTINGS, OnlineMonitoringSettings.Default);

        public Task StoreApiAccessToken(Token token) => SaveAsync(PROPERTY_TOKEN, token);

        /// <summary>
        /// The read is synchronous; the returned task has already completed.
        /// </summary>
        public Task<Token?> LoadApiAccessToken() => Task.FromResult(Load<Token?>(PROPERTY_TOKEN, null));

        public Task StoreDiary(string d) => SaveAsync(PROPERTY_DIARY, d);

        public string? LoadDiary() => Load<string?>(PROPERTY_DIARY, null);

        public async Task StoreSession(Session? session)
        {
            // A null session clears the entry from the in-memory dictionary.
            if (session is null)
            {
                Properties!.Remove(PROPERTY_SESSION);
                return;
            }
            // The MailAddress is split into its address and display name, so the stored JSON holds
            // only plain strings and tokens.
            var user = new UserModel(session.User.CountryCode,
                                     session.User.CustomerNumber,
                                     session.User.Email.Address,
                                     session.User.Email.DisplayName,
                                     session.User.UserName,
                                     session.User.GivenName,
                                     session.User.FamilyName,
                                     session.User.AdditionalNames);
            var sessionToSave = new SessionModel(user,
                                                 session.AccessToken,
                                                 session.RefreshToken);
            await SaveAsync(PROPERTY_SESSION, sessionToSave);
        }

        public Session? LoadSession()
        {
            // A stored session without an access token or user is dropped from the dictionary and
            // treated as signed out; a missing refresh token is passed through as null.
            var session = Load<SessionModel>(PROPERTY_SESSION, null);
            if (session is null || session.AccessToken is null || session.User is null)
            {
                Properties?.Remove(PROPERTY_SESSION);
                return null;
            }
            // The e-mail is rebuilt as a MailAddress from the two stored strings, mirroring the
            // split in StoreSession.
            var user = new User(session.User.CountryCode,
                                session.User.CustomerNumber,
                                new System.Net.Mail.MailAddress(session.User.EmailAddress, session.User.DisplayName),
                                session.User.UserName,
                                session.User.GivenName,
                                session.User.FamilyName,
                                session.User.AdditionalNames);
            return new Session(session.AccessToken, user, session.RefreshToken);
        }

        public Task StoreUserSetting(UserSetting? s) => SaveAsync(PROPERTY_USERSETTING, s);

        /// <summary>
        /// Returns null when no setting was stored.
        /// </summary>
        public UserSetting? LoadUserSetting() => Load<UserSetting?>(PROPERTY_USERSETTING, null);

        public Task StoreLanguageFilter(string language) => SaveAsync(PROPERTY_LANGUAGEFILTER, language);

        public string LoadLanguageFilter() => Load<string>(PROPERTY_LANGUAGEFILTER, null);

        public Task StoreDailySyncDate(DateTime date) => SaveAsync(PROPERTY_DAILYSYNC, date);

        public DateTime LoadDailySyncDate() => LoadDateTimeValue(PROPERTY_DAILYSYNC);

        public Task StoreDiaryFilter(bool[] filter) => SaveAsync(PROPERTY_DIARYFILTER, filter);

        /// <summary>
        /// Returns null when no filter was stored.
        /// </summary>
        public bool[] LoadDiaryFilter() => Load<bool[]>(PROPERTY_DIARYFILTER, null)!;

        public bool LoadSendCrashReports() => Load(PROPERTY_CRASH_REPORTS, false);

        public Task StoreSendCrashReports(bool value) => SaveAsync(PROPERTY_CRASH_REPORTS, value);

        public bool LoadSendAppAnalytics() => Load(PROPERTY_APP_ANALYTICS, false);

        public Task StoreSendAppAnalytics(bool value) => SaveAsync(PROPERTY_APP_ANALYTICS, value);

        public Task StoreBetaKey(string key, string appVersion)
        {
            var betaKey = new BetaKey(key, appVersion);
            return SaveAsync(PROPERTY_BETA_KEY, betaKey);
        }

        public bool LoadBetaKey(string appVersion)
        {
            // Returns true when a stored key has non-whitespace text, and false when nothing is
            // stored or the entry cannot be read.
            var betaKey = Load<BetaKey?>(PROPERTY_BETA_KEY);
            return !String.IsNullOrWhiteSpace(betaKey?.Key);
        }

        public Task StoreDisclaimer(string appVersion, bool isShown = true)
        {
            var disclaimer = new Disclaimer(isShown, DateTime.UtcNow, appVersion);
            return SaveAsync(PropertyConstants.Navigation.Disclaimer, disclaimer);
        }

        public Disclaimer? LoadDisclaimer() => Load<Disclaimer?>(PropertyConstants.Navigation.Disclaimer);

        public Task StoreWhatsNewSeen(string appVersion)
        {
            var whatsnewInfo = new WhatsNewInfo(appVersion);
            return SaveAsync("whats_new_key", whatsnewInfo);
        }

        public bool WasWhatsNewSeen(string appVersion)
        {
            var whatsnewInfo = Load<WhatsNewInfo?>("whats_new_key");
            if (whatsnewInfo is null)
            {
                // no whatsnew seen yet!
                return false;
            }
            // seen whatsnew with version check!
            try
            {
                // Both strings must parse as System.Version. Seen "2.3.0" with current "2.3.0"
                // gives true and current "2.4" gives false; current "2.3" also gives true, because
                // a missing build part compares lower than 0.
                var seenVersion = new Version(whatsnewInfo.AppVersion);
                var foundVersion = new Version(appVersion);
                return foundVersion <= seenVersion;
            }
            catch
            {
                // invalid version storage or invalid version given
            }
            return false;
        }

        public bool CheckPropertyExist(string name)
        {
            // Tests only whether the key exists, so a key holding JSON null counts as present;
            // false when there is no application.
            return Properties?.ContainsKey(name) ?? false;
        }
    }
}
