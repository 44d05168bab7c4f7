/*
 * Persists and loads app properties, and also serves as an IAccessTokenStorage. Store members are
 * asynchronous while loads are synchronous, so a load that runs right after an unawaited store may
 * miss the new value. The stored items include named booleans and dates, the BLE device id,
 * profiles, image settings, the diary, the session, user settings, language filter, sync date,
 * monitoring settings, the diary filter, the device id, resolution, consent flags, the disclaimer
 * and the what's-new marker.
 */
using System;
using System.Threading.Tasks;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using Selviria.IoM.AppFramework.Authentication.Models;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using Xamarin.Forms;

namespace SpreaderToolbox.Core.Services
{
    public interface IPropertyService : IAccessTokenStorage
    {
        Task StoreBoolValue(string name, bool value);

        bool LoadBoolValue(string name);

        Task StoreDateTimeValue(string name, DateTime value);

        DateTime LoadDateTimeValue(string name);

        Task StoreBleDeviceId(string value);

        string LoadBleDeviceId();

        Task StoreProfiles(string value);

        string LoadProfiles();

        Task StoreImageProcessingSettings(ImageProcessingSetting setting);

        ImageProcessingSetting LoadImageProcessingSetting();

        /// <summary>
        /// Lets callers tell a missing property apart from a stored default, which LoadBoolValue
        /// alone cannot show.
        /// </summary>
        bool CheckPropertyExist(string name);

        Task StoreDiary(string d);

        string LoadDiary();

        Task StoreSession(Session s);

        Session LoadSession();

        Task StoreUserSetting(UserSetting s);

        UserSetting LoadUserSetting();

        Task StoreLanguageFilter(string language);

        string LoadLanguageFilter();

        Task StoreDailySyncDate(DateTime date);

        DateTime LoadDailySyncDate();

        Task StoreOnlineMonitoringSettings(OnlineMonitoringSettings settings);

        OnlineMonitoringSettings LoadOnlineMonitoringSettings();

        Task StoreDiaryFilter(bool[] filter);

        bool[] LoadDiaryFilter();

        Task StoreDeviceId(string value);

        string LoadDeviceId();

        /// <summary>
        /// Uses the Xamarin.Forms Rectangle type.
        /// </summary>
        Task StoreResolution(Rectangle rec);

        Rectangle LoadResolution();

        Task StoreSendCrashReports(bool value);

        bool LoadSendCrashReports();

        Task StoreSendAppAnalytics(bool value);

        bool LoadSendAppAnalytics();

        /// <summary>
        /// isShown defaults to true, so a call with only appVersion stores the disclaimer as shown.
        /// </summary>
        Task StoreDisclaimer(string appVersion, bool isShown = true);

        /// <summary>
        /// Nullable, so callers must handle the case where no disclaimer is returned.
        /// </summary>
        Disclaimer? LoadDisclaimer();

        Task StoreWhatsNewSeen(string appVersion);

        /// <summary>
        /// Keyed by appVersion, so a marker stored for one version does not answer for another.
        /// </summary>
        bool WasWhatsNewSeen(string appVersion);
    }
}
