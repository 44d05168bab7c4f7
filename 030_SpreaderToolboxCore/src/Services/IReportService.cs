namespace SpreaderToolbox.Core.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Crash reports and analytics events; both are sent only while the user has opted in, and the
    /// opt-in choices are kept across starts.
    /// </summary>
    public interface IReportService
    {
        /// <summary>
        /// Starts the reporting backend; called once at app start.
        /// </summary>
        void Initialize();

        bool CrashReportsEnabled { get; }

        Task SetCrashReportsEnabled(bool enabled);

        void SendCrashReport(Exception exception, Dictionary<string, string>? infos = null);

        void SendCrashReport(Exception exception, object? attachments);

        bool AnalyticsEnabled { get; }

        Task SetAnalyticsEnabled(bool enabled);

        void TrackAnalyticsEvent(string name, IDictionary<string, string>? properties = null);
    }
}
