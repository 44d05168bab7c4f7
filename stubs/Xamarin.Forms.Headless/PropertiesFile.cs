// Stands in for the store a phone's Forms keeps Application.Properties in: a JSON file in the app data folder, kept between starts.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    sealed class PropertiesFile : IDeserializer
    {
        static string File => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(
            System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (this)
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }
}
