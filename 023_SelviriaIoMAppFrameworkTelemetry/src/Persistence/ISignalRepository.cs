/*
 * Stores signal records, one at a time or in batches, and reads them back by amount through Pop or
 * Peek, alongside deleting given records and wiping everything.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence
{
    public interface ISignalRepository
    {
        void Insert(SignalDto signal);
        void Insert(IEnumerable<SignalDto> signals);
        bool IsEmpty { get; }
        IEnumerable<SignalDto> Pop(int amount);
        IEnumerable<SignalDto> Peek(int amount);
        void Wipe();
        int DeleteMany(IEnumerable<SignalDto> signals);
        bool Delete(SignalDto signal);
    }
}
