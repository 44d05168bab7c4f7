/*
 * Keeps a read-only list of signal sources, takes new ones through Add, and exposes a
 * SourceRegistered event that carries source event arguments.
 */
using System;
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    public interface ISignalSourceRegistry
    {
        void Add(ISignalSource source);
        IReadOnlyList<ISignalSource> Sources { get; }
        event EventHandler<SourceEventArgs> SourceRegistered;
    }
}
