using System.Collections.Generic;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    /// <summary>
    ///     Combines other signal sources into a single one. Includes dynamic registry support.
    /// </summary>
    internal class SignalSourceMultiplexer : SafeDisposable, ISignalSource
    {
        /// <inheritdoc/>
        public event System.EventHandler<SignalEventArgs> Received;

        /// <summary>
        /// Kept so disposal can unsubscribe from registrations.
        /// </summary>
        private readonly ISignalSourceRegistry registry;

        private readonly IList<ISignalSource> sources = new List<ISignalSource>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="SignalSourceMultiplexer"/> class.
        /// </summary>
        public SignalSourceMultiplexer(TelemetrySignalSource source, ISignalSourceRegistry registry)
        {
            // Existing sources are added before subscribing, so each is added once; one registered
            // in between would be missed.
            this.registry = registry;
            Add(source);
            foreach (var signalSource in registry.Sources)
            {
                Add(signalSource);
            }
            registry.SourceRegistered += OnSourceRegistered;
        }

        /// <summary>
        ///     Adds a new signal source to this multiplexer.
        /// </summary>
        /// <param name="source">The source to add.</param>
        public void Add(ISignalSource source)
        {
            // Adding the same source twice subscribes twice, so each of its events is forwarded
            // twice.
            sources.Add(source);
            source.Received += OnSignalSourceReceived;
        }

        private void OnSourceRegistered(object sender, SourceEventArgs e)
        {
            Add(e.Source);
        }

        /// <summary>
        /// The original sender is kept, so handlers see which source produced the signal.
        /// </summary>
        private void OnSignalSourceReceived(object sender, SignalEventArgs e)
        {
            Received?.Invoke(sender, e);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Stops new registrations first, then unhooks every added source, and clears the list.
            registry.SourceRegistered -= OnSourceRegistered;
            foreach (var source in sources)
            {
                source.Received -= OnSignalSourceReceived;
            }
            sources.Clear();
        }
    }
}
