/*
 * Cached signals are handed out chunk by chunk through NextChunk, with IsEmpty to check for
 * remaining data and Wipe to clear it.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence
{
    public interface ISignalCache
    {
        Chunk NextChunk();
        bool IsEmpty { get; }
        void Wipe();
    }
}
