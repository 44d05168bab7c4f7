/*
 * Persists pending-synchronization markers for ArgusXt values; the service loads them all or per
 * diary and removes each one once its value is posted.
 */
using Selviria.SelmeRo.CommonTypes.Public.ArgusXt;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public interface IArgusXtSynchronizationRepository
{
    Task<ArgusXtSynchronizationInfo> Store(ArgusXtSynchronizationInfo info);
    Task<ArgusXtSynchronizationInfo> StoreFor(ArgusXtValues argusXtValues);
    Task Remove(ArgusXtValues argusXtValues);
    Task<IReadOnlyList<ArgusXtSynchronizationInfo>> Load();
    Task<IReadOnlyList<ArgusXtSynchronizationInfo>> Load(string diaryId);
}
