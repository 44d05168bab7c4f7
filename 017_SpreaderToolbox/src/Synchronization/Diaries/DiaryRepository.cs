using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Diaries;

/// <summary>
/// The diaries on this device, as the diary synchronisation sees them: each diary is kept in the
/// database of its machine profile. Persisting keeps the diary's version as it is.
/// </summary>
public sealed class DiaryRepository : IEntityRepository<Diary>
{
    private readonly IDiaryService diaryService;
    private readonly IDatabaseRegistry databaseRegistry;

    public DiaryRepository(IDiaryService diaryService, IDatabaseRegistry databaseRegistry)
    {
        this.diaryService = diaryService;
        this.databaseRegistry = databaseRegistry;
    }

    public Task<Diary?> GetById(EntityId id) => Task.FromResult<Diary?>(diaryService.GetDiary(id));

    public Task Persist(EntityId id, Diary entity)
    {
        entity.id = id;
        databaseRegistry.GetOrOpen(ContentGroup.GetMachineProfile(entity.machineProfile.id)).UnderlyingDatabase
            .GetCollection<Diary>().Upsert(entity);
        return Task.CompletedTask;
    }

    public Task<IReadOnlyList<Diary>> ForMachine(MachineNumber machineNumber, CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyList<Diary>>(diaryService.GetDiaries()
            .Where(diary => diary.machineProfile?.spreader?.serialNumber == machineNumber.ToString())
            .ToList());
}
