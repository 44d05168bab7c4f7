/*
 * Keeps an ordered list of signal sources and raises SourceRegistered after each addition, so
 * listeners already see the new source in Sources. Add does not check for null or reject
 * duplicates, and nothing removes entries.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    /// <summary>
    ///     Implementation of the source registry.
    /// </summary>
    internal class SignalSourceRegistry : ISignalSourceRegistry
    {
        /// <inheritdoc/>
        public event System.EventHandler<SourceEventArgs> SourceRegistered;
        /// <inheritdoc/>
        public IReadOnlyList<ISignalSource> Sources => sources;

        private readonly List<ISignalSource> sources = new List<ISignalSource>();

        /// <inheritdoc/>
        public void Add(ISignalSource source)
        {
            sources.Add(source);
            SourceRegistered?.Invoke(this, new SourceEventArgs(source));
        }
    }
}
