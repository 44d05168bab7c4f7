/*
 * Immutable diary synchronization settings holding only the transfer mode, which the factory
 * passes to the Local to ProductDatabase strategy.
 */
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;

namespace SpreaderToolbox.Synchronization.Entities.Diaries;

public sealed class DiarySynchronizationOptions
{
    public TransferMode ProductTransferMode { get; }

    public DiarySynchronizationOptions(TransferMode productTransferMode) =>
        ProductTransferMode = productTransferMode;
}
