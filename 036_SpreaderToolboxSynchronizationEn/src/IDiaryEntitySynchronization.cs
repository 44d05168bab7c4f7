/*
 * A synchronization that also raises an event after each diary is synchronized.
 */
namespace SpreaderToolbox.Synchronization.Entities.Diaries;

public interface IDiaryEntitySynchronization : ISynchronization
{
    event EventHandler<DiarySynchronizationEventArgs> DiarySynchronized;
}
