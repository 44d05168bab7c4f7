/*
 * Determines product database entity versions only while a BLE connection exists, and otherwise
 * reports the version as unknown.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BLE;
using Nito.Disposables;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;

namespace SpreaderToolbox.Synchronization.Diaries;

public class SpreaderProductDatabaseEntityVersionSource : IEntityVersionSource
{
    private readonly ProductDatabaseEntityVersionSource productDatabaseEntityVersionSource;
    private readonly IBleFramework bleFramework;

    public SpreaderProductDatabaseEntityVersionSource(
        ProductDatabaseEntityVersionSource productDatabaseEntityVersionSource,
        IBleFramework bleFramework)
    {
        this.productDatabaseEntityVersionSource = productDatabaseEntityVersionSource;
        this.bleFramework = bleFramework;
    }

    /// <summary>
    /// With no first BLE connection available, returns a completed UNKNOWN without consulting the
    /// wrapped source. Otherwise it returns the wrapped ProductDatabaseEntityVersionSource's task
    /// unchanged, along with the caller's token.
    /// </summary>
    public Task<EntityVersion> Determine(EntityId id, CancellationToken cancellationToken = default)
    {
        if (!bleFramework.TryGetFirstConnection(out _))
        {
            return Task.FromResult(EntityVersion.UNKNOWN);
        }

        return productDatabaseEntityVersionSource.Determine(id, cancellationToken);
    }
}
