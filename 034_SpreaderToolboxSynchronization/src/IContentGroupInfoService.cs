/*
 * Loads the stored info for a content group by its identifier, and stores info, both
 * asynchronously.
 */
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization
{
    public interface IContentGroupInfoService
    {
        Task<ContentGroupInfo> LoadAsync(Identifiable group);

        Task StoreAsync(ContentGroupInfo info);
    }
}
