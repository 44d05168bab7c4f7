/*
 * Load progress of the diary index, stored in a single byte.
 */
namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase.States;

public enum LoadState : byte
{
    UNLOADED = 00,
    PARTIALLYLOADED = 01,
    FULLYLOADED = 02,
    FAILED = 03,
}
