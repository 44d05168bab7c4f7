/*
 * A read-only collection of diary info that also exposes its load state. It offers lookup by id,
 * reload, lazy loading, clearing, fallback entries, replacement, activation and product id
 * allocation.
 */
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase.States;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;

public interface IDiaryIndex : IReadOnlyCollection<DiaryInfo>
{
    public LoadState State { get; }
    public DiaryInfo InfoFor(string id);
    /// <summary>
    /// The out value may be null only when this returns false.
    /// </summary>
    public bool TryGetInfoFor(string id, [MaybeNullWhen(false)]out DiaryInfo result);
    public Task Reload(CancellationToken cancellationToken = default);
    public Task EnsureLoaded(CancellationToken cancellationToken = default);
    public void Clear();
    public void AddFallbackFor(string diaryId);
    public void Replace(DiaryInfo diaryInfo);
    public Task Activate(string diaryId);
    /// <summary>
    /// Product ids are bytes, so they range from 0 to 255.
    /// </summary>
    public byte NextFreeProductId();
}
