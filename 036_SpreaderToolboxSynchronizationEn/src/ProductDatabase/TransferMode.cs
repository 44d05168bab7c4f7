/*
 * Two transfer modes; UNQUESTIONED is zero, the enum default.
 */
namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;

public enum TransferMode
{
    UNQUESTIONED = 0,
    REQUEST_APPROVAL = 1
}
