namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// Decides from an entity's revision which transfers bring all sites up to date.
/// </summary>
public interface ISynchronizationStrategy
{
    ISynchronizationPlan Resolve(RevisionInfo info);
}
