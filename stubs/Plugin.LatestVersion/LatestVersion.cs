// Stands in for Plugin.LatestVersion (package not served; plain stand-in of the app store): the store offers
// the installed version, and opening the store prints what a phone would open.
using System;
using System.Threading.Tasks;
using Plugin.LatestVersion.Abstractions;
using Xamarin.Essentials;

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<string> GetLatestVersionNumber();

        Task OpenAppInStore();
    }
}

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        static readonly Lazy<ILatestVersion> implementation = new(() => new LatestVersionImplementation());

        public static ILatestVersion Current => implementation.Value;
    }

    internal class LatestVersionImplementation : ILatestVersion
    {
        public Task<string> GetLatestVersionNumber() => Task.FromResult(AppInfo.VersionString);

        public Task OpenAppInStore()
        {
            Console.WriteLine($"[store] {AppInfo.PackageName}");
            return Task.CompletedTask;
        }
    }
}
