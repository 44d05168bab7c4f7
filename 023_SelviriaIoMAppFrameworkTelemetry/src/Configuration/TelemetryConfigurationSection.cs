/*
 * Holds the telemetry settings as an observable object: setting the cache path or the database
 * factory raises property-change notifications, while the endpoint is fixed in the constructor.
 */
using System;
using Selviria.IoM.AppFramework.Core.Configuration;
using LiteDB;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Configuration
{
    internal sealed class TelemetryConfigurationSection : ObservableObject, ITelemetryConfigurationSection
    {
        private const string DEFAULT_DATABASENAME = "signals.db";

        /// <summary>
        /// Starts as signals.db in the user's documents folder, computed once per instance when the
        /// field is initialised.
        /// </summary>
        private string signalCachePath = DefaultSignalCachePath();
        /// <summary>
        /// Starts as null; a caller must assign a factory before anything here can supply one.
        /// </summary>
        private Func<string, ILiteDatabase> databaseFactory;
        public TelemetryConfigurationSection(ITelemetryEndpointConfiguration endpointConfiguration)
        {
            EndpointConfiguration = endpointConfiguration;
        }

        public string SignalCachePath
        {
            get => signalCachePath;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one, so assigning the same path twice notifies once.
            set => SetProperty(ref signalCachePath, value);
        }

        public ITelemetryEndpointConfiguration EndpointConfiguration { get; }

        public Func<string, ILiteDatabase> DatabaseFactory
        {
            get => databaseFactory;
            set => SetProperty(ref databaseFactory, value);
        }

        private static string DefaultSignalCachePath() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + $"/{DEFAULT_DATABASENAME}";
    }
}
