/*
 * Brings each stored diary up to date with the copy fetched from the server API, one diary at a
 * time. When the number of mobile test kit tests differs, the fetched diary replaces the stored
 * one in its machine profile's collection. The tests whose ids the stored list lacks are then
 * passed to NewHistoryElementsReceived on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.Synchronization;
public sealed class HistoryElementSynchronizationService : IHistoryElementSynchronizationService
{
    private readonly IDiaryService diaryService;
    private readonly IDatabaseRegistry databaseRegistry;
    private readonly IMainThread mainThread;
    private readonly ISelmeRoApi selmeRoApi;
    private readonly ILogger logger;

    /// <summary>
    /// Raised only after a changed diary was stored; without a subscriber at that moment the new
    /// elements are not computed.
    /// </summary>
    public event EventHandler<HistoryElementsAddedEventArgs>? NewHistoryElementsReceived;

    public HistoryElementSynchronizationService(
        IDiaryService diaryService,
        IDatabaseRegistry databaseRegistry,
        IMainThread mainThread,
        IApiFactory apiFactory,
        ILoggerFactory loggerFactory)
    {
        this.diaryService = diaryService;
        this.databaseRegistry = databaseRegistry;
        this.mainThread = mainThread;
        this.selmeRoApi = apiFactory.Create<ISelmeRoApi>();
        this.logger = loggerFactory.CreateLogger(this);
    }

    public async Task Perform(CancellationToken cancellationToken = default)
    {
        // Diaries are synced in sequence, so an exception from one ends the loop and the rest are
        // skipped in that call.
        var diaries = this.diaryService.GetDiaries(null, true);
        foreach (var diary in diaries)
            await this.Perform(diary, cancellationToken).ConfigureAwait(false);
    }

    public Task Perform(string diaryId, CancellationToken cancellationToken = default)
    {
        var diary = this.diaryService.GetDiary(diaryId);
        return this.Perform(diary, cancellationToken);
    }

    private async Task Perform(Diary? diary, CancellationToken cancellationToken = default)
    {
        if (diary is null)
        {
            logger.LogWarning("Will not sync history elements because diary is null.");
            return;
        }

        var diaryId = diary.id;
        var newDiary = await this.selmeRoApi.GetDiary(diaryId, true, cancellationToken).ConfigureAwait(false)!;

        // Only counts are compared: 3 stored and 3 fetched tests end here even if ids differ. Two
        // null lists are equal, but null against any list goes on.
        if (diary.mobileTestKitTests?.Count == newDiary.mobileTestKitTests?.Count)
            return;

        // The collection comes from the stored diary's machine profile id. The store runs before
        // the subscriber check, so it happens even with no listener.
        await this.databaseRegistry
            .GetOrOpenCollection<Diary>(ContentGroup.GetMachineProfile(diary.machineProfile.id))
            .UpdateAsync(newDiary).ConfigureAwait(false);

        if (this.NewHistoryElementsReceived is null)
            return;

        // If either list is null, the whole fetched list or an empty one is reported. Otherwise,
        // with stored ids a, b and fetched a, b, c, only c is reported.
        var newHistoryElements = diary.mobileTestKitTests is null || newDiary.mobileTestKitTests is null
            ? newDiary.mobileTestKitTests ?? [] 
            : FindNewHistoryElementIds(diary.mobileTestKitTests, newDiary.mobileTestKitTests);

        // The handler is read again when the queued call runs; if none remains by then, nothing
        // is raised. The event passes the old diary object, not the server copy.
        this.mainThread.BeginInvokeOnMainThread(() =>
            this.NewHistoryElementsReceived?.Invoke(
                this,
                new HistoryElementsAddedEventArgs(diary, [.. newHistoryElements])));
    }

    /// <summary>
    /// Lazily yields each fetched entry whose id has no ordinal match among the stored ones. The
    /// scan runs when the queued lambda copies it into an array.
    /// </summary>
    private IEnumerable<HistoryElement> FindNewHistoryElementIds(
        IReadOnlyCollection<HistoryElement> oldEntries,
        List<HistoryElement> newEntries)
    {
        foreach (var entry in newEntries)
        {
            if (!oldEntries.Any(old => string.Equals(old.id, entry.id, StringComparison.Ordinal)))
            {
                yield return entry;
            }
        }
    }
}
