/*
 * Persists one object of type T as a JSON string under a fixed key in Xamarin.Essentials secure
 * storage. A load fetches the string and deserializes it with a new deserializer from the factory.
 * A save serializes the object and sets the key, and Remove deletes the key.
 */
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Storage;
using Selviria.IoM.AppFramework.Core.Json;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.AppFramework.Authentication.Storage
{
    internal class ObjectStorage<T> : IObjectStorage<T> where T : class
    {
        private readonly ISecureStorage storage;
        private readonly IJsonFactory jsonFactory;
        private readonly string key;

        public ObjectStorage(ISecureStorage storage, IJsonFactory jsonFactory, string key)
        {
            this.storage = storage;
            this.jsonFactory = jsonFactory;
            this.key = key;
        }

        public async Task<T> LoadAsync(T defaultValue = default)
        {
            var content = await storage.GetAsync(key).ConfigureAwait(false);
            // A missing key yields null content, so defaultValue is returned without
            // deserializing.
            if (content == null)
                return defaultValue;
            var instance = jsonFactory.CreateDeserializer().Deserialize<T>(content);
            // Content that deserializes to null, such as the JSON literal null, also falls back to
            // defaultValue.
            if (instance == null)
                instance = defaultValue;
            return instance;
        }

        public Task SaveAsync(T instance)
        {
            var content = jsonFactory.CreateSerializer().Serialize(instance);
            return storage.SetAsync(key, content);
        }

        public void Remove() => storage.Remove(key);
    }
}
