/*
 * Compares index entries only by the product slot they occupy, whether they hold a diary or a
 * plain slot.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Core.Functional;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase
{
    internal sealed class OccupiedProductSlotEqualityComparer
        : IEqualityComparer<Either<DiaryInfo, AnyProductSlot>>
    {
        public static OccupiedProductSlotEqualityComparer Instance { get; } = new();

        /// <summary>
        /// A diary and a plain slot with the same product id count as equal, so a set keeps only
        /// one of them.
        /// </summary>
        public bool Equals(
            Either<DiaryInfo, AnyProductSlot> x, Either<DiaryInfo, AnyProductSlot> y
        ) => UnwrapId(x) == UnwrapId(y);

        /// <summary>
        /// The hash is the product id byte itself, which is consistent with Equals.
        /// </summary>
        public int GetHashCode(Either<DiaryInfo, AnyProductSlot> obj) => UnwrapId(obj);

        public byte UnwrapId(Either<DiaryInfo, AnyProductSlot> either) => either.Unwrap(
            (info) => info.ProductId,
            (slot) => slot.ProductId
        );
    }
}
