/*
 * Starts a synchronization run and coordinates it with any run already going. An incremental
 * request is dropped while sync flows are active. Any request is dropped while a context is open,
 * but a dropped full request sets a flag that makes CloseContext queue a new full run. An open run
 * checks every known content group, requests basic or machine profile synchronization for each
 * group that is not current, and awaits those requests together. It falls back to a daily check
 * when nothing is pending, and full runs also reset and print the shared profiler.
 */
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.Messaging;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Messages;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization;

public sealed class SynchronizationService : ISynchronizationService
{
    public const string LOGTAG = "Sync";

    private readonly IMessagePublisher messagePublisher;
    private readonly IContentGroupInfoService contentGroupInfoService;
    private readonly IIdentifiableDiscovery identifiableDiscovery;
    private readonly ILogger logger;

    private readonly ISynchronizationFlowFactory synchronizationFlowFactory;
    private readonly object lck = new();
    /// <summary>
    /// Set when a full request arrives during an open run, and read and cleared under lck in
    /// CloseContext.
    /// </summary>
    private bool forceNextSynchronization;

    public SynchronizationService(
        IMessagePublisher messagePublisher,
        IContentGroupInfoService contentGroupInfoService,
        IIdentifiableDiscovery identifiableDiscovery,
        ISynchronizationFlowFactory synchronizationFlowFactory,
        ILoggerFactory logger)
    {
        this.messagePublisher = messagePublisher;
        this.contentGroupInfoService = contentGroupInfoService;
        this.identifiableDiscovery = identifiableDiscovery;
        this.synchronizationFlowFactory = synchronizationFlowFactory;
        this.logger = logger.CreateLogger(LOGTAG);
    }

    public IContext? CurrentContext { get; private set; }

    /// <summary>
    /// Because this is async void, the caller cannot await it or observe failures. Exceptions from
    /// the run itself are therefore caught and logged below, and the context is closed in finally.
    /// </summary>
    public async void TriggerSynchronization(SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL)
    {
        if (!this.ShouldTriggerSynchronization(mode))
        {
            return;
        }

        if (!this.TryOpenContext(mode, out IMutableContext? context))
        {
            return;
        }

        try
        {
            // For full runs, disposing the returned object prints the profiler report when the
            // flow ends, even on failure.
            using (StartProfiling(mode))
            {
                await DoTriggerSynchronization(context)
                    .ConfigureAwait(false);
            }

            // Only reached when the flow completes without throwing. The context is closed either way.
            context.Complete();
        }
        catch (Exception e)
        {
            this.logger.LogError(e, "Synchronization for mode {mode} failed", mode);
        }
        finally
        {
            CloseContext();
        }
    }

    private static IDisposable StartProfiling(SynchronizationModeRequest mode)
    {
        if (mode != SynchronizationModeRequest.FULL)
        {
            // A disposable with no action, so non-full runs skip profiling.
            return new Nito.Disposables.Disposable(null);
        }
        // Prints the previous profiler's report before Configure disposes it and starts a fresh
        // root named "total".
        Console.WriteLine(Profiler.Current.Render());
        Profiler.Configure("total");
        return new Nito.Disposables.Disposable(() => Console.WriteLine(Profiler.Current.Render()));
    }

    private bool ShouldTriggerSynchronization(SynchronizationModeRequest mode)
    {
        if (mode == SynchronizationModeRequest.FULL)
        {
            this.logger.LogTrace("Triggering synchronization for mode {mode}", mode);
            return true;
        }
        int activeFlowsCount = this.synchronizationFlowFactory.ActiveFlows.Count;
        if (activeFlowsCount > 0)
        {
            this.logger.LogTrace("Preventing trigger for synchronization as there are {count} sync flows currently active", activeFlowsCount);
            return false;
        }
        this.logger.LogTrace("Triggering synchronization as there are no sync flows currently active");
        return true;
    }

    private bool TryOpenContext(SynchronizationModeRequest mode, [NotNullWhen(true)] out IMutableContext? context)
    {
        lock (this.lck)
        {
            // Only one context exists at a time. For example, a full request during an incremental
            // run returns false here but sets the flag, so a full run starts after the current one
            // closes. An incremental request in the same case is simply dropped.
            if (this.CurrentContext is not null)
            {
                if (mode == SynchronizationModeRequest.FULL)
                {
                    this.forceNextSynchronization = true;
                }
                context = null;
                return false;
            }
            this.CurrentContext = context = new MutableContext(DateTimeOffset.UtcNow, "main", mode);
        }
        return true;
    }

    private async Task DoTriggerSynchronization(IMutableContext context)
    {
        // Enumerating the async iterator to the end collects one task per out-of-date content
        // group before any of them is awaited.
        List<Task> syncRequestMessages = await this.PendingSynchronizations(context).ToListAsync().ConfigureAwait(false);
        if (syncRequestMessages.Any())
        {
            await Task.WhenAll(syncRequestMessages).ConfigureAwait(false);
        }
        else
        {
            // Reached only when every content group is current or none matched the basic or
            // machine profile cases.
            await this.messagePublisher.RequestDailyCheckSynchronization(this, context.CreateSubContext("daily check"))
                .ConfigureAwait(false);
        }
    }

    private void CloseContext()
    {
        lock (this.lck)
        {
            this.CurrentContext = null;
            if (this.forceNextSynchronization)
            {
                // safely enter this method via thread pool
                this.forceNextSynchronization = false;
                // CurrentContext is already null at this point, so the queued full run can open
                // its own context.
                ThreadPool.QueueUserWorkItem(_ => this.TriggerSynchronization(SynchronizationModeRequest.FULL));
            }
        }
    }

    private async IAsyncEnumerable<Task> PendingSynchronizations(IMutableContext context)
    {
        List<Identifiable> identifiables = this.identifiableDiscovery.GetAllIdentifiables()
            .ToList();

        // Basic data is always checked, even when discovery does not report it.
        if (!identifiables.Contains(ContentGroup.Basic))
        {
            identifiables.Add(ContentGroup.Basic);
        }

        foreach (Identifiable identifiable in identifiables)
        {
            ContentGroupInfo contentGroupInfo = await this.contentGroupInfoService.LoadAsync(identifiable).ConfigureAwait(false);
            // Groups already current produce no request, and groups that are neither a machine
            // profile nor basic produce none either.
            if (contentGroupInfo.ContentState == SynchronizationState.CURRENT)
            {
                continue;
            }
            if (ContentGroup.IsMachineProfile(identifiable))
            {
                var machineProfileId = ContentGroup.GetMachineProfileId(identifiable);
                this.logger.LogDebug("Triggering synchronization for machine profile {machineProfileId} as its content state is {contentState}", machineProfileId, contentGroupInfo.ContentState);
                var machineProfileContext = context.CreateSubContext("machine profile " + machineProfileId);
                // Each yielded task carries its own sub-context named after its group, such as
                // "machine profile " followed by the id.
                yield return this.messagePublisher.RequestMachineProfileSynchronization(this, machineProfileContext, machineProfileId);
            }
            else if (identifiable.Equals(ContentGroup.Basic))
            {
                this.logger.LogDebug("Triggering synchronization for basic data as its content state is {contentState}", contentGroupInfo.ContentState);
                var basicContext = context.CreateSubContext("basic");
                yield return this.messagePublisher.RequestBasicSynchronization(this, basicContext);
            }
        }
    }
}
