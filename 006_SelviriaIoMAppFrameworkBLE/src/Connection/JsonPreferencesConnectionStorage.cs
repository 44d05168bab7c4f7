/*
 * Keeps all stored connections as one JSON list under a single preferences key. Every Persist and
 * Remove reads the whole list through LoadAll, changes it in memory and writes the whole list
 * back. The preference calls are synchronous, and results come back as already completed tasks.
 */
using Selviria.IoM.AppFramework.Core.Json;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    /// <summary>
    /// Implements <see cref="IConnectionStorage"/> and serializes all given infos of known connections as json into .net preferences, encapsulated by <see cref="Xamarin.Essentials.Interfaces.IPreferences"/>.
    /// </summary>
    internal sealed class JsonPreferencesConnectionStorage : IConnectionStorage
    {
        private const string STORAGE_KEY = "ble_connections";
        private readonly IJsonFactory jsonFactory;
        private readonly Xamarin.Essentials.Interfaces.IPreferences preferences;
        private readonly ILogger<JsonPreferencesConnectionStorage> logger;

        /// <param name="jsonFactory">Component serialize and deserialize objects into and from json.</param>
        /// <param name="loggerFactory">Any generated log outputs will be <see cref="LoggerFactoryExtensions.CreateLogger{T}(ILoggerFactory, object)"/> requested from this <see cref="ILoggerFactory"/>.</param>
        /// <param name="preferences">Reads and modifies .net preferences, which stored connections are serialized in json and persisted into.</param>
        public JsonPreferencesConnectionStorage(IJsonFactory jsonFactory, ILoggerFactory loggerFactory, Xamarin.Essentials.Interfaces.IPreferences preferences)
        {
            this.jsonFactory = jsonFactory;
            this.preferences = preferences;
            logger = loggerFactory.CreateLogger<JsonPreferencesConnectionStorage>(this);
        }

        public Task<IReadOnlyCollection<StoredConnection>> LoadAll()
        {
            // A missing key yields the empty-string default, which the check below turns into an
            // empty collection, as does a key removed by Clear.
            var cons = preferences.Get(STORAGE_KEY, string.Empty);
            if (string.IsNullOrWhiteSpace(cons))
            {
                return Task.FromResult(Task.FromResult<IReadOnlyCollection<StoredConnection>>(System.Array.Empty<StoredConnection>()).Result);
            }

            var res = jsonFactory.CreateDeserializer()
                .Deserialize<List<StoredConnection>>(cons);
            // A JSON null deserializes to null and also gives an empty collection; otherwise the
            // list is returned as a read-only view.
            return Task.FromResult(res == null ? Task.FromResult<IReadOnlyCollection<StoredConnection>>(System.Array.Empty<StoredConnection>()).Result : Task.FromResult<IReadOnlyCollection<StoredConnection>>(res.AsReadOnly()).Result);
        }

        public async Task Persist(StoredConnection connection)
        {
            var connections = (await LoadAll().ConfigureAwait(false)).ToList();

            // Ids stay unique in storage: an existing entry with the same id is removed and the
            // new one appended, so persisting B' into [A, B, C] gives [A, C, B'].
            var oldConIndex = connections.FindIndex(con => con.Id == connection.Id);
            if (oldConIndex >= 0)
            {
                connections.RemoveAt(oldConIndex);
            }

            connections.Add(connection);
            await Persist(connections).ConfigureAwait(false);

            logger.LogTrace("Persisted connection with id {id}", connection.Id);
        }

        public async Task Remove(System.Guid id)
        {
            var connections = (await LoadAll().ConfigureAwait(false)).ToList();

            // Unknown ids return without writing anything, so the preferences are left untouched.
            if (connections.All(con => con.Id != id))
            {
                return;
            }

            var connectionIndex = connections.FindIndex(con => con.Id == id);
            connections.RemoveAt(connectionIndex);
            await Persist(connections).ConfigureAwait(false);

            logger.LogTrace("Removed persisted connection with id {id}", id);
        }

        public Task Clear()
        {
            // Removes the key rather than writing an empty list; LoadAll then reports no
            // connections.
            preferences.Remove(STORAGE_KEY);
            return Task.CompletedTask;
        }

        private Task Persist(IEnumerable<StoredConnection> connections)
        {
            var json = jsonFactory.CreateSerializer()
                .Serialize(connections.ToList());
            // The serialized list replaces the previous value of the key entirely.
            preferences.Set(STORAGE_KEY, json);
            return Task.CompletedTask;
        }
    }
}
