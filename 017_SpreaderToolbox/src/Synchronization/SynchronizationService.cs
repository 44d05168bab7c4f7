/*
 * Runs a full synchronization: it first decides whether one is due, then opens a single shared
 * context under a lock. Content groups not in Success state are synced concurrently, and daily
 * checks and spread table countries are synced after them in that order. When the run has no
 * failures, the sync date is stored, and the context is always closed. A Debug request that
 * arrives while a context is open sets a flag, and closing the context then queues one more Debug
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.Messaging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Nito.Disposables;
using SpreaderToolbox.API.Profiling;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization;

public sealed class SynchronizationService : ISynchronizationService
{
    /// <summary>
    /// For example, after a successful sync at 08:00, a Normal trigger with all groups in Success
    /// runs again no earlier than 16:00.
    /// </summary>
    private static readonly TimeSpan SYNC_INTERVAL = TimeSpan.FromHours(8);

    private readonly IMessagePublisher messagePublisher;
    private readonly IContentGroupInfoService contentGroupInfoService;
    private readonly IIdentifiableDiscovery identifiableDiscovery;
    private readonly ISynchronizationFlowFactory synchronizationFlowFactory;
    private readonly IBasicSynchronization _basicSynchronization;
    private readonly IMachineProfileSynchronization _machineProfileSynchronization;
    private readonly IDailyCheckSynchronization _dailyCheckSynchronization;
    private readonly ISpreadTableCountriesSynchronization spreadTableCountriesSynchronization;
    private readonly ILogger logger;
    private readonly IPropertyService _propertyService;
    /// <summary>
    /// Set to non-null only in TryOpenContext and cleared only in CloseContext, both under lck, so
    /// at most one context is open through that path.
    /// </summary>
    private IContext? _currentContext;
    private readonly object lck = new();

    public IContext? CurrentContext
    {
        get => _currentContext;
        // The change event fires only for a non-null context, so closing raises nothing. It runs
        // inside the lock held by TryOpenContext.
        private set
        {
            _currentContext = value;
            if (_currentContext is not null)
                CurrentContextHasChanged?.Invoke(this, new() { Context = _currentContext });
        }
    }

    public event EventHandler<ContextChangedEventArgs>? CurrentContextHasChanged;

    public SynchronizationService(
        IMessagePublisher messagePublisher,
        IContentGroupInfoService contentGroupInfoService,
        IIdentifiableDiscovery identifiableDiscovery,
        ISynchronizationFlowFactory synchronizationFlowFactory,
        IBasicSynchronization basicSynchronization,
        IMachineProfileSynchronization machineProfileSynchronization,
        IDailyCheckSynchronization dailyCheckSynchronization,
        ISpreadTableCountriesSynchronization spreadTableCountriesSynchronization,
        ILoggerFactory logger,
        IPropertyService propertyService)
    {
        this.messagePublisher = messagePublisher;
        this.contentGroupInfoService = contentGroupInfoService;
        this.identifiableDiscovery = identifiableDiscovery;
        this.synchronizationFlowFactory = synchronizationFlowFactory;
        _basicSynchronization = basicSynchronization;
        _machineProfileSynchronization = machineProfileSynchronization;
        _dailyCheckSynchronization = dailyCheckSynchronization;
        this.spreadTableCountriesSynchronization = spreadTableCountriesSynchronization;
        this.logger = logger.CreateLogger("Sync");
        _propertyService = propertyService;
    }

    public void TriggerSynchronization(SynchronizationModeRequest mode = SynchronizationModeRequest.Normal,
        IDictionary<string, object>? options = null,
        CancellationToken cancellationToken = default)
    {
        // Fire and forget: the caller does not wait for the run or see its outcome.
        TriggerSynchronizationAsync(mode, options, cancellationToken).Ignore();
    }

    /// <summary>
    /// For a context the caller owns: the due check, the open-context guard, Complete and
    /// CloseContext are all skipped here.
    /// </summary>
    public async Task TriggerSynchronizationAsync(IMutableContext context,
        CancellationToken cancellationToken = default)
    {
        using var d = StartProfiling(context.Mode);
        await DoTriggerSynchronization(context, cancellationToken).ConfigureAwait(false);
        // A failed run leaves the last sync date as it was, so the interval check does not hold
        // back the next attempt.
        if (!context.HasFailures)
            await _propertyService.StoreDailySyncDate(DateTime.Now).ConfigureAwait(false);
    }

    public async Task TriggerSynchronizationAsync(SynchronizationModeRequest mode = SynchronizationModeRequest.Normal,
        IDictionary<string, object>? options = null,
        CancellationToken cancellationToken = default)
    {
        var triggerSync = await ShouldTriggerSynchronization(mode);
        // If another context is already open, this call returns without syncing; a Debug call only
        // records that a rerun is wanted.
        if (!triggerSync || !TryOpenContext(mode, out var context))
            return;

        try
        {
            using (StartProfiling(mode))
            {
                await DoTriggerSynchronization(context, cancellationToken).ConfigureAwait(false);
                if (!context.HasFailures)
                    await _propertyService.StoreDailySyncDate(DateTime.Now).ConfigureAwait(false);
            }
        }
        finally
        {
            // Also when the sync throws, so that a later trigger can open a new context.
            context.Complete();
            CloseContext();
        }
    }

    /// <summary>
    /// Profiling happens only in Debug mode. It prints the current profile, restarts it under
    /// "total", and prints it again when the result is disposed. Other modes get a disposable that
    /// does nothing.
    /// </summary>
    private static IDisposable StartProfiling(SynchronizationModeRequest mode)
    {
        if (mode != SynchronizationModeRequest.Debug)
            return new Disposable(null);

        Console.WriteLine(Profiler.Current.Render());
        Profiler.Configure("total");
        return new Disposable(() => Console.WriteLine(Profiler.Current.Render()));
    }

    /// <summary>
    /// The checks run in a fixed order. Any machine profile group not in Success forces a sync,
    /// even in Normal mode and with flows active. Debug mode always syncs. Otherwise a sync needs
    /// the interval to have passed and no active flows.
    /// </summary>
    private async Task<bool> ShouldTriggerSynchronization(SynchronizationModeRequest mode)
    {
        var contentGroups = identifiableDiscovery.GetAllIdentifiables().ToList();
        foreach (var contentGroup in contentGroups)
        {
            if (ContentGroup.IsMachineProfile(contentGroup))
            {
                var groupInfo = await contentGroupInfoService.LoadAsync(contentGroup).ConfigureAwait(false);
                if (groupInfo.ContentState != SynchronizationState.Success)
                {
                    return true;
                }
            }
        }

        if (mode == SynchronizationModeRequest.Debug)
        {
            logger.LogTrace("Triggering synchronization for mode {mode}", mode);
            return true;
        }

        var lastSyncTime = _propertyService.LoadDailySyncDate();

        // DateTime.Now is local time, matching the value stored after successful runs.
        if (lastSyncTime + SYNC_INTERVAL > DateTime.Now)
            return false;

        var flowsCount = synchronizationFlowFactory.ActiveFlows.Count;
        if (flowsCount > 0)
        {
            logger.LogTrace(
                "Preventing trigger for synchronization as there are {count} sync flows currently active",
                flowsCount);
            return false;
        }

        logger.LogTrace("Triggering synchronization as there are no sync flows currently active");
        return true;
    }

    private bool TryOpenContext(SynchronizationModeRequest mode,
        [System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)]
        out IMutableContext context)
    {
        lock (lck)
        {
            if (CurrentContext is not null)
            {
                if (mode == SynchronizationModeRequest.Debug)
                {
                    // Consumed by CloseContext, which queues a Debug run once the current run
                    // ends; several such requests during one run still give one rerun.
                    forceNextSynchronization = true;
                }

                context = null;
                return false;
            }

            // The context gets CancellationToken.None, so the token passed to
            // TriggerSynchronizationAsync does not reach it; that token only goes to
            // DoTriggerSynchronization.
            CurrentContext = context = new MutableContext(DateTimeOffset.UtcNow,
                CancellationToken.None,
                "main",
                null,
                mode,
                null);
        }

        return true;
    }

    /// <summary>
    /// Yields one task per content group that still needs work, each with its own sub-context.
    /// Groups already in Success, machine profiles with a blank id, and groups that are neither
    /// machine profile nor basic yield nothing.
    /// </summary>
    private async IAsyncEnumerable<Task> PendingSynchronizations(IMutableContext context)
    {
        var contentGroups = identifiableDiscovery
            .GetAllIdentifiables()
            .ToList();

        // Basic data is checked on every run even when discovery does not list it.
        if (!contentGroups.Contains(ContentGroup.Basic))
        {
            contentGroups.Add(ContentGroup.Basic);
        }

        foreach (var contentGroup in contentGroups)
        {
            var groupInfo = await contentGroupInfoService.LoadAsync(contentGroup).ConfigureAwait(false);
            if (groupInfo.ContentState == SynchronizationState.Success)
                continue;

            if (ContentGroup.IsMachineProfile(contentGroup))
            {
                var machineProfileId = ContentGroup.GetMachineProfileId(contentGroup);
                if (string.IsNullOrWhiteSpace(machineProfileId))
                    continue;

                logger.LogDebug(
                    $"Triggering synchronization for machine profile {machineProfileId} as its content state is {groupInfo.ContentState}");
                var subContext = context.CreateSubContext($"machine profile {machineProfileId}");
                yield return _machineProfileSynchronization.Perform(subContext, machineProfileId);
            }
            else if (contentGroup.Equals(ContentGroup.Basic))
            {
                logger.LogDebug(
                    $"Triggering synchronization for basic data as its content state is {groupInfo.ContentState}");
                var subContext = context.CreateSubContext("basic");
                yield return _basicSynchronization.Perform(subContext, subContext.CancellationToken);
            }
        }
    }

    private async Task DoTriggerSynchronization(IMutableContext context,
        CancellationToken cancellationToken = default)
    {
        // All tasks are collected before any is awaited, so the group syncs run side by side.
        // WhenAll waits for all of them, and an exception there skips the two steps after it.
        var pendingSynchronizations = await PendingSynchronizations(context).ToListAsync(cancellationToken).ConfigureAwait(false);

        if (pendingSynchronizations.Any())
            await Task.WhenAll(pendingSynchronizations).ConfigureAwait(false);

        // Daily check and spread table countries run only after every group sync has finished, one
        // after the other, on the main context.
        await _dailyCheckSynchronization.Perform(context, cancellationToken).ConfigureAwait(false);
        await spreadTableCountriesSynchronization.Perform(context, cancellationToken).ConfigureAwait(false);
    }

    private bool forceNextSynchronization = false;

    /// <summary>
    /// Clears the context under the same lock that opened it. A rerun requested during the run is
    /// queued on the thread pool, so it opens its own context after this lock is released.
    /// </summary>
    private void CloseContext()
    {
        lock (lck)
        {
            CurrentContext = null;

            if (forceNextSynchronization)
            {
                forceNextSynchronization = false;
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    TriggerSynchronization(SynchronizationModeRequest.Debug);
                });
            }
        }
    }
}
