/*
 * Record bundling a machine number and its context with a read-only list of diary groups, each
 * carrying its own context.
 */
using System.Collections.Generic;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.Models;

public record MachineProfileSynchronizationGroup(MachineNumber MachineNumber,
												 IMutableContext Context,
												 IReadOnlyList<DiarySynchronizationGroup> DiarySynchronizationGroups);
