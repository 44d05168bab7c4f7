// Stands in for Xamarin.Essentials Browser and Launcher: opening a page prints what a phone would open; the app only registers the launcher.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    [Flags]
    public enum BrowserLaunchFlags { None = 0 }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchFlags Flags { get; set; }
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IBrowser
    {
        Task<bool> OpenAsync(string uri, BrowserLaunchOptions options);
        Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options);
    }

    public interface ILauncher
    {
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class BrowserImplementation : Interfaces.IBrowser
    {
        public Task<bool> OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(new Uri(uri), options);

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Console.WriteLine($"[browser] {uri.AbsoluteUri}");
            return Task.FromResult(true);
        }
    }

    public class LauncherImplementation : Interfaces.ILauncher
    {
    }
}
