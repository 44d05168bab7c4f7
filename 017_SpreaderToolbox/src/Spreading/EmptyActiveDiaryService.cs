/*
 * Null-object implementation of the active diary service: there is never an active diary,
 * activation reports no change and updating completes at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Spreading.Models;

namespace SpreaderToolbox.Spreading;

public class EmptyActiveDiaryService : IActiveDiaryService
{
    public Action? ActiveDiaryChanged { get; set; }

    public ActiveDiaryModel? ActiveDiary => null;

    /// <summary>
    /// Completes synchronously with NONE and sends nothing.
    /// </summary>
    public Task<CurrentSpreadProcessChange> SetActiveDiary(string machineNumber, string diaryId, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(CurrentSpreadProcessChange.NONE);
    }

    public Task UpdateCurrentDiary(string machineNumber, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }
}
