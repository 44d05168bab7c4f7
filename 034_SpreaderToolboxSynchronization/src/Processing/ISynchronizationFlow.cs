/*
 * Defines a synchronization run for one content group and the factory that builds it. A flow
 * exposes its mutable context, content group info and profiler section, runs a supplied delegate
 * through Execute, and reports progress; the factory lists active flows and, as an
 * ISynchronizationFlowOwner, is told when a flow is disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using SpreaderToolbox.API.Profiling;
using SpreaderToolbox.Synchronization.Models;
using Polly;

#nullable enable

namespace SpreaderToolbox.Synchronization.Processing
{
    public interface ISynchronizationFlow : IDisposable
    {
        IMutableContext Context { get; }
        ContentGroupInfo ContentGroupInfo { get; }
        Identifiable ContentGroup { get; }
        Profiler.ISection ProfilerStep { get; }

        Task Execute(Func<ISynchronizationFlow, CancellationToken, Task> perform, CancellationToken cancellationToken);
        void ReportProgress(PercentProgress progress);
    }
}

#nullable enable

namespace SpreaderToolbox.Synchronization.Processing
{
    [PublicAPI]
    public interface ISynchronizationFlowFactory : ISynchronizationFlowOwner
    {
        System.Collections.Generic.IReadOnlyList<ISynchronizationFlow> ActiveFlows { get; }

        Task<ISynchronizationFlow> Create(IMutableContext context, Identifiable contentGroup, IAsyncPolicy policy);
        /// <summary>
        /// Chooses the Polly policy from the ContentGroupInfo rather than taking a fixed one.
        /// </summary>
        Task<ISynchronizationFlow>
            Create(IMutableContext context, Identifiable contentGroup, Func<ContentGroupInfo, IAsyncPolicy> policySelector);
}
}
