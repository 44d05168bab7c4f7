/*
 * Combines three connection-quality sources into one observable level. The constructor creates
 * each source and subscribes to its change event. Any change recomputes the overall level from all
 * sources, and the MVVM toolkit raises PropertyChanged when that level differs. Dispose removes
 * the subscriptions.
 */
using System;
using System.Linq;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Selviria.IoM.AppFramework.BLE.QualitySources
{
    internal sealed class ConnectionQualityMonitor : ObservableObject, IDisposable, IConnectionQualityMonitor
    {
        private readonly IConnectionQualitySource[] sources;

        private QualityLevel overallQualityLevel;

        public ConnectionQualityMonitor(ICan2BtStatus statusPublisher,
                                        IConnectionReferenceRepository connectionRepository)
        {
            sources = new[]
                      {
                          RegisterSource(new ConnectedQualitySource(connectionRepository)),
                          RegisterSource(new ConnectionIntervalQualitySource(statusPublisher)),
                          RegisterSource(new RemoteReceivedSignalStrengthQualitySource(statusPublisher))
                      };
            // Sets the starting value, because no source may have raised its change event yet.
            UpdateOverallQualityLevel();
        }

        public QualityLevel OverallQualityLevel
        {
            get => overallQualityLevel;
            // SetProperty only stores the value and raises PropertyChanged when the new value
            // differs from the stored one.
            private set => SetProperty(ref overallQualityLevel, value, nameof(OverallQualityLevel));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            foreach (var source in sources)
            {
                // Unsubscribing stops the sources from calling back into this monitor after
                // disposal.
                source.CurrentQualityChanged -= OnConnectionQualitySourceChanged;
            }
        }

        private void OnConnectionQualitySourceChanged(Object sender, EventArgs e)
        {
            UpdateOverallQualityLevel();
        }

        private void UpdateOverallQualityLevel()
        {
            // Max compares enum values, so the largest QualityLevel among the three sources
            // becomes the overall level.
            OverallQualityLevel = sources.Max(source => source.CurrentQuality);
        }

        private IConnectionQualitySource RegisterSource(IConnectionQualitySource source)
        {
            source.CurrentQualityChanged += OnConnectionQualitySourceChanged;
            return source;
        }
    }
}
