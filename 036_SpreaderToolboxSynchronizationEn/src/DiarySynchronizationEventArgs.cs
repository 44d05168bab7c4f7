/*
 * Read-only bundle handed to event handlers when a diary is synchronized: the diary id, its
 * revision info, the plan that was run and the context it ran in, all set once by the constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries;

[ExcludeFromCodeCoverage]
public sealed class DiarySynchronizationEventArgs : EventArgs
{
    public string DiaryId { get; }
    public RevisionInfo RevisionInfo { get; }
    public ISynchronizationPlan Plan { get; }
    public IContext Context { get; }

    public DiarySynchronizationEventArgs(string diaryId, RevisionInfo revisionInfo,
        ISynchronizationPlan plan, IContext context)
    {
        DiaryId = diaryId;
        RevisionInfo = revisionInfo;
        Plan = plan;
        Context = context;
    }
}
