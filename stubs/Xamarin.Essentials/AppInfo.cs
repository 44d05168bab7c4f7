// Stands in for Xamarin.Essentials AppInfo and VersionTracking: the app is the entry assembly; the versions launched so far
// are kept in Preferences.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static AssemblyName Entry => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName();

        public static string PackageName => Entry.Name;
        public static string Name => (Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title) ?? Entry.Name;
        public static string VersionString => Entry.Version is Version v ? $"{v.Major}.{v.Minor}.{Math.Max(v.Build, 0)}" : "1.0.0";
        public static string BuildString => Math.Max(Entry.Version?.Revision ?? 0, 0).ToString();

        /// <summary>A phone would open the app's page in the system settings.</summary>
        public static void ShowSettingsUI() => Console.WriteLine($"[settings] {PackageName}");
    }

    public static class VersionTracking
    {
        const string VersionsKey = "VersionTracking.Versions";
        static readonly object gate = new object();
        static List<string> launched;
        static string previous;

        /// <summary>Records the current version once per run; the version launched before it becomes PreviousVersion.</summary>
        public static void Track()
        {
            lock (gate)
            {
                if (launched != null) return;
                launched = (Preferences.Get(VersionsKey, null) ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
                previous = launched.LastOrDefault();
                if (previous == CurrentVersion)
                    previous = launched.Count > 1 ? launched[^2] : null;
                else
                    launched.Add(CurrentVersion);
                Preferences.Set(VersionsKey, string.Join("|", launched));
            }
        }

        public static string CurrentVersion => AppInfo.VersionString;

        public static string PreviousVersion
        {
            get { Track(); return previous; }
        }
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IVersionTracking
    {
        void Track();
        string CurrentVersion { get; }
        string PreviousVersion { get; }
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class VersionTrackingImplementation : Interfaces.IVersionTracking
    {
        public void Track() => VersionTracking.Track();
        public string CurrentVersion => VersionTracking.CurrentVersion;
        public string PreviousVersion => VersionTracking.PreviousVersion;
    }
}
