/*
 * Declares the telemetry settings: a signal cache path, a fixed endpoint, and a factory that opens
 * a LiteDB database from a path, all with property-change notification.
 */
using System;
using Selviria.IoM.AppFramework.Core.Configuration;
using LiteDB;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Configuration
{
    public interface ITelemetryConfigurationSection : IConfigurationSection, System.ComponentModel.INotifyPropertyChanged
    {
        string SignalCachePath { get; set; }
        ITelemetryEndpointConfiguration EndpointConfiguration { get; }
        Func<string, ILiteDatabase> DatabaseFactory { get; set; }
    }
}
