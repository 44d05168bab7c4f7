/*
 * Lists product property keys marked as excluded from BLE sync; it holds only the diary object id
 * key.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox
{
    public static class BleSyncOptions
    {
        public static readonly IReadOnlyList<ProductPropertyKey> DONT_INCLUDE_PROPERTIES = new[] { ProductPropertyKeys.DIARYOBJECT_ID };
    }
}
