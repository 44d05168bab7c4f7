/*
 * Turns a diary version into an entity version, mapping 0 to UNSPECIFIED_HIGHEST and otherwise
 * keeping the value cast to uint.
 */
using SpreaderToolbox.ProductDatabase.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries
{
    public static class DiaryRevisionExtensions
    {
        public static EntityVersion ToEntityVersion(this DiaryVersion version)
        {
            ulong v = (ulong)version;
            return v == 0 ? EntityVersion.UNSPECIFIED_HIGHEST : new EntityVersion((uint)v);
        }
    }
}
