/*
 * Looks up the active diary state for a machine number, with optional cancellation.
 */
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;

namespace SpreaderToolbox.Synchronization.Entities.Diaries;

public interface IActiveDiaryRepository
{
    Task<ActiveDiaryState> ForMachine(MachineNumber machineNumber, CancellationToken cancellationToken = default);
}
