/*
 * Blocking counterpart that only stores content group info and offers no load.
 */
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization
{
    public interface IContentGroupInfoServiceSynchronous
    {
        void Store(ContentGroupInfo info);
    }
}
