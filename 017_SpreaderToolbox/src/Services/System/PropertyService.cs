/*
 * Keeps app settings and session data as JSON strings in the Xamarin.Forms application property
 * dictionary. Each setting has a fixed key, and bool and DateTime values can also use keys the
 * caller names. Every Store method goes through SaveAsync<T>, which writes the entry and then
 * saves the whole dictionary. Every Load method goes through Load<T>, which deserializes the
 * stored string or returns the given default. An entry that cannot be deserialized is reported to
 * App Center and dropped. DiaryAccessor reads the current diary id through LoadDiary.
 */
using Selviria.IoM.AppFramework.Authentication.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.Synchronization.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SpreaderToolbox.Services.System
{
    /// <summary>
    /// Service for deviceproperty's
    /// </summary>
    public class PropertyService : IPropertyService, IAccessTokenStorage
    {
        private const String PROPERTY_BLE_DEVICE_ID = "BleDeviceId";
        private const String PROPERTY_ACTUAL_PROFILE = "ActualProfile";
        private const String PROPERTY_RESOLUTION = "Resolution";
        private const String PROPERTY_IMAGE_PROCESSING_SETTING = "ImageProcessingSetting";
        private const String PROPERTY_TOKEN = "Token";
        /// <summary>
        /// The stored value is the id of the current diary, which DiaryAccessor matches against its
        /// cached diaries.
        /// </summary>
        private const String PROPERTY_DIARY = "RecentDiary";
        private const String PROPERTY_SESSION = "Session";
        private const String PROPERTY_USERSETTING = "Setting";
        private const String PROPERTY_LANGUAGEFILTER = "language_filter";
        private const String PROPERTY_DAILYSYNC = "daily_sync";
        private const String PROPERTY_ONLINEMONITORINGSETTINGS = "OnlineMonitoring";
        private const String PROPERTY_DIARYFILTER = "diary_filter";

        /// <summary>
        /// This is null when there is no current Application, and only CheckPropertyExist checks
        /// for that.
        /// </summary>
        private IDictionary<string, object> Properties => Xamarin.Forms.Application.Current?.Properties;

        /// <summary>
        /// Saves every property at once. With no current Application it returns a completed task
        /// and nothing is saved.
        /// </summary>
        private Task SaveAsync() => Xamarin.Forms.Application.Current?.SavePropertiesAsync() ?? Task.CompletedTask;

        /// <summary>
        /// Returns defaultValue when the key is missing or holds a non-string value, since
        /// SaveAsync&lt;T&gt; only ever writes JSON strings. For example, LoadBoolValue with an
        /// unknown name gives false.
        /// </summary>
        private T Load<T>(String name, T defaultValue = default(T))
        {
            try
            {
                if (Properties.TryGetValue(name, out var value))
                {
                    if (value is string json)
                    {
                        // A stored JSON "null" comes back as null rather than as defaultValue.
                        // StoreApiAccessToken(null) is one way to get this.
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new Dictionary<string, string> { { "Property", name } });

                // Dropping the broken entry makes later loads of this key return the default
                // without reporting again. The removal is only saved with the next SaveAsync.
                Properties.Remove(name);
            }

            return defaultValue;
        }

        private Task SaveAsync<T>(String name, T value)
        {
            // Strings are JSON-encoded too, so a stored string keeps its surrounding quotes and
            // must be read back through Load.
            Properties[name] = JsonConvert.SerializeObject(value);
            // The in-memory entry is updated before this task finishes, so a Load right away
            // already sees the new value.
            return SaveAsync();
        }

        public Task StoreBoolValue(String name, Boolean value)
        {
            return SaveAsync(name, value);
        }

        public Boolean LoadBoolValue(String name)
        {
            return Load(name, false);
        }

        public Task StoreBleDeviceId(String value)
        {
            return SaveAsync(PROPERTY_BLE_DEVICE_ID, value);
        }

        public String LoadBleDeviceId()
        {
            // A missing device id gives an empty string, not null.
            return Load(PROPERTY_BLE_DEVICE_ID, string.Empty);
        }

        public Task StoreDateTimeValue(String name, DateTime value)
        {
            return SaveAsync(name, value);
        }

        public DateTime LoadDateTimeValue(String name)
        {
            // A missing value gives DateTime.MinValue, for example when the daily sync has never
            // been stored.
            return Load(name, new DateTime());
        }

        public Task StoreProfiles(String value)
        {
            return SaveAsync(PROPERTY_ACTUAL_PROFILE, value);
        }

        public String LoadProfiles()
        {
            // The cast makes T resolve to String, since a bare null has no type.
            return Load(PROPERTY_ACTUAL_PROFILE, (String)null);
        }

        public Task StoreResolution(Rectangle rec)
        {
            return SaveAsync(PROPERTY_RESOLUTION, rec);
        }

        public Rectangle LoadResolution()
        {
            return Load(PROPERTY_RESOLUTION, new Rectangle());
        }

        public Task StoreImageProcessingSettings(ImageProcessingSetting setting)
        {
            return SaveAsync(PROPERTY_IMAGE_PROCESSING_SETTING, setting);
        }

        public ImageProcessingSetting LoadImageProcessingSetting()
        {
            return Load(PROPERTY_IMAGE_PROCESSING_SETTING, ImageProcessingSetting.DefaultImageProcessingSetting());
        }

        public Task StoreApiAccessToken(Token token)
        {
            return SaveAsync(PROPERTY_TOKEN, token);
        }

        public Token LoadApiAccessToken()
        {
            return Load<Token>(PROPERTY_TOKEN, null);
        }

        public Task StoreDiary(string d)
        {
            return SaveAsync(PROPERTY_DIARY, d);
        }

        public string LoadDiary()
        {
            return Load<string>(PROPERTY_DIARY, null);
        }

        public Task StoreSession(Session s)
        {
            return SaveAsync(PROPERTY_SESSION, s);
        }

        public Session LoadSession()
        {
            return Load<Session>(PROPERTY_SESSION, null);
        }

        public Task StoreUserSetting(UserSetting s)
        {
            return SaveAsync(PROPERTY_USERSETTING, s);
        }

        public UserSetting LoadUserSetting()
        {
            return Load<UserSetting>(PROPERTY_USERSETTING, null);
        }

        public Task StoreLanguageFilter(string language)
        {
            return SaveAsync(PROPERTY_LANGUAGEFILTER, language);
        }

        public string LoadLanguageFilter()
        {
            return Load<string>(PROPERTY_LANGUAGEFILTER, null);
        }

        public Task StoreDailySync(DateTime date)
        {
            return SaveAsync(PROPERTY_DAILYSYNC, date);
        }

        public DateTime LoadDailySync()
        {
            // This uses the same key as StoreDailySync, read through the generic DateTime loader,
            // so it returns DateTime.MinValue until that method has run.
            return LoadDateTimeValue(PROPERTY_DAILYSYNC);
        }

        public Task StoreOnlineMonitoringSettings(OnlineMonitoringSettings settings)
        {
            return SaveAsync(PROPERTY_ONLINEMONITORINGSETTINGS, settings);
        }

        public OnlineMonitoringSettings LoadOnlineMonitoringSettings()
        {
            return Load(PROPERTY_ONLINEMONITORINGSETTINGS, OnlineMonitoringSettings.Default);
        }

        public Task StoreDiaryFilter(bool[] filter)
        {
            return SaveAsync(PROPERTY_DIARYFILTER, filter);
        }

        public bool[] LoadDiaryFilter()
        {
            // No default is passed, so a missing or broken filter returns null and callers must
            // handle that.
            return Load<bool[]>(PROPERTY_DIARYFILTER);
        }

        public bool CheckPropertyExist(string name)
        {
            // Returns false when no Application exists. An entry dropped by Load no longer counts
            // as existing.
            return Properties?.ContainsKey(name) ?? false;
        }
    }
}
