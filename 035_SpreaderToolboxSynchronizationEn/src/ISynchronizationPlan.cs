using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// The ordered transfers for one entity; Perform runs them one after another.
/// </summary>
public interface ISynchronizationPlan
{
    IReadOnlyList<ISynchronization> Steps { get; }

    Task Perform(IMutableContext context, CancellationToken cancellationToken = default);
}
