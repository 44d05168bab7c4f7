/*
 * Notified when a flow is disposed; the member is internal, so it is callable only within this
 * assembly.
 */
namespace SpreaderToolbox.Synchronization.Processing
{
    public interface ISynchronizationFlowOwner
    {
        internal void InformDisposed(ISynchronizationFlow flow);
    }
}
