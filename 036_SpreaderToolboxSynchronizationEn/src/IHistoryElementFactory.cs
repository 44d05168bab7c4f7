/*
 * Builds a history element for a diary, with the kind of entry passed as a string.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;

namespace SpreaderToolbox.Synchronization.Entities.Diaries;

public interface IHistoryElementFactory
{
    HistoryElement Create(Diary diary, string type);
}
