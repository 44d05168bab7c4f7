/*
 * Record pairing a diary identifier with its mutable synchronization context.
 */
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.Models;

public record DiarySynchronizationGroup(IMutableContext Context, string DiaryId);
