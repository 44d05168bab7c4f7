/*
 * Wraps App Center crash reporting and analytics behind two switches that are persisted through
 * IPropertyService. The constructor reads both saved choices and applies them, which also writes
 * them back; Initialize starts App Center with both services. Each send or track method checks its
 * switch and logs locally instead when it is off.
 */
namespace SpreaderToolbox.Core.Services
{
    using Selviria.IoM.AppFramework.Core.Logging;
    using Microsoft.AppCenter;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using Microsoft.Extensions.Logging;
    using Nito.AsyncEx;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class ReportService : IReportService
    {
        // reporting tokens
        private const string ANDROID_ID = "<ANDROID_APP_SECRET>";
        private const string IOS_ID = "<IOS_APP_SECRET>";
        private readonly IPropertyService propertyService;
        private readonly ILogger logger;

        public ReportService(IPropertyService propertyService, ILoggerFactory loggerFactory)
        {
            this.propertyService = propertyService;
            logger = loggerFactory.CreateLogger(this);
            // The tasks are not awaited, but each setter assigns its flag before its first await,
            // so both flags already hold the saved values when the constructor returns.
            SetCrashReportsEnabled(propertyService.LoadSendCrashReports()).Ignore();
            SetAnalyticsEnabled(propertyService.LoadSendAppAnalytics()).Ignore();
        }

        public void Initialize()
        {
            var appServiceTypes = new List<Type>()
            {
                typeof(Crashes),
                typeof(Analytics),
            };
            // One app secret per platform in App Center's platform=secret form, separated by a
            // semicolon.
            var id = $"android={ANDROID_ID};ios={IOS_ID}";
            AppCenter.Start(id, appServiceTypes.ToArray());
        }

        #region Crash reports

        public bool CrashReportsEnabled { get; private set; }

        public async Task SetCrashReportsEnabled(bool enabled)
        {
            // The flag is set first so checks see the new value at once, before App Center and
            // storage are updated.
            CrashReportsEnabled = enabled;
            await Crashes.SetEnabledAsync(enabled).ConfigureAwait(false);
            await propertyService.StoreSendCrashReports(enabled).ConfigureAwait(false);
        }

        /// <summary>
        /// A Dictionary&lt;string, string&gt; argument binds to this overload rather than the
        /// object one, and is sent as report properties.
        /// </summary>
        public void SendCrashReport(Exception exception, Dictionary<string, string>? infos = null)
        {
            if (CrashReportsEnabled)
                Crashes.TrackError(exception, infos);
            else
                logger.LogError(exception, "not sending report for exception because reporting is disabled");
        }

        /// <summary>
        /// An ErrorAttachmentLog or a collection of them is sent as attachments, a string dictionary
        /// (as QrService passes) as properties; any other attachments object is left out of the report.
        /// </summary>
        public void SendCrashReport(Exception exception, object? attachments)
        {
            if (!CrashReportsEnabled)
            {
                logger.LogError(exception, "not sending report for exception because reporting is disabled");
                return;
            }
            // A sequence of logs is copied into an array before sending; the as-cast gives null
            // properties for any other object type.
            if (attachments is ErrorAttachmentLog log)
                Crashes.TrackError(exception, null, log);
            else if (attachments is IEnumerable<ErrorAttachmentLog> logs)
                Crashes.TrackError(exception, null, new List<ErrorAttachmentLog>(logs).ToArray());
            else
                Crashes.TrackError(exception, attachments as IDictionary<string, string>);
        }

        #endregion Crash reports

        #region AppAnalytics

        public bool AnalyticsEnabled { get; private set; }

        public async Task SetAnalyticsEnabled(bool enabled)
        {
            AnalyticsEnabled = enabled;
            await Analytics.SetEnabledAsync(enabled).ConfigureAwait(false);
            await propertyService.StoreSendAppAnalytics(enabled).ConfigureAwait(false);
        }

        public void TrackAnalyticsEvent(string name, IDictionary<string, string>? properties = null)
        {
            // When off, only the event name is logged, at debug level; the properties are not
            // logged.
            if (AnalyticsEnabled)
                Analytics.TrackEvent(name, properties);
            else
                logger.LogDebug("not sending report for analytics event {name} because reporting is disabled", name);
        }

        #endregion AppAnalytics
    }
}
