// Stands in for Xamarin.Essentials SecureStorage: values kept in a JSON file under FileSystem.AppDataDirectory that only
// the current user may read.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials.Interfaces
{
    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class SecureStorageImplementation : Interfaces.ISecureStorage
    {
        static readonly object gate = new object();

        static string StoreFile => Preferences.StoreFile("securestorage.json");

        public Task<string> GetAsync(string key) =>
            Task.FromResult(KeyValueFile.Read(StoreFile, gate).TryGetValue(key, out var value) ? value : null);

        public Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            KeyValueFile.Update(StoreFile, gate, d => d[key] = value);
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(StoreFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            var removed = false;
            KeyValueFile.Update(StoreFile, gate, d => removed = d.Remove(key));
            return removed;
        }
    }
}
