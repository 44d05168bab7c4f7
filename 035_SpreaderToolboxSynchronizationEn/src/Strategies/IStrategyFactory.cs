using System.Collections.Generic;

namespace SpreaderToolbox.Synchronization.Entities.Strategies;

/// <summary>
/// Creates the steps that copy one entity from one site to another.
/// </summary>
public interface IStrategyFactory
{
    IReadOnlyList<ISynchronization> Create(EntityId entityId, EntitySite fromSite, EntitySite toSite);
}
