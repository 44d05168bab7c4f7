/*
 * Local store of ArgusXt values per diary; the service reads it to choose values to send and
 * writes fetched values into it.
 */
using Selviria.SelmeRo.CommonTypes.Public.ArgusXt;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public interface IArgusXtValuesRepository
{
    Task<ArgusXtValues> Store(ArgusXtValues argusXtValues);
    Task Store(IEnumerable<ArgusXtValues> argusXtValues);
    Task<IReadOnlyList<ArgusXtValues>> Load(string diaryId);
}
