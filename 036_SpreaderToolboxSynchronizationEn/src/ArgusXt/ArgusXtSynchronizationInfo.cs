/*
 * Record pairing an ArgusXt values id with its diary id and store time.
 */
using System;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ArgusXt;

public sealed class ArgusXtSynchronizationInfo
{
    public DateTimeOffset CreatedAt { get; set; }
    public string Id { get; set; } = string.Empty;
    public string DiaryId { get; set; } = string.Empty;
}
