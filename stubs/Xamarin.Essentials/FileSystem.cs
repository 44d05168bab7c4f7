// Stands in for Xamarin.Essentials FileSystem: the app's folders on this machine, under one data folder the host may set.
using System;
using System.IO;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        static string appDataDirectory;

        /// <summary>The app's data folder; the host may set it (e.g. a fresh folder for a clean run).</summary>
        public static string AppDataDirectory
        {
            get
            {
                var dir = appDataDirectory ?? Environment.GetEnvironmentVariable("APP_DATA_DIRECTORY")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                                    Assembly.GetEntryAssembly()?.GetName().Name ?? "app");
                Directory.CreateDirectory(dir);
                return dir;
            }
            set => appDataDirectory = value;
        }

        public static string CacheDirectory
        {
            get
            {
                var dir = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
