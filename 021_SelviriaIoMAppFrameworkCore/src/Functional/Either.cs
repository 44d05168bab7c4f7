using System;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.IoM.AppFramework.Core.Functional
{
    /// <summary>
    /// Holds either a left or a right value. Two instances are equal when they hold the same side
    /// with equal values.
    /// </summary>
    public sealed class Either<TLeft, TRight> : IEquatable<Either<TLeft, TRight>>
    {
        private readonly TLeft left;
        private readonly TRight right;

        private Either(bool isLeft, TLeft left, TRight right)
        {
            IsLeft = isLeft;
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// default! fills the unused side. It is never read, because Unwrap, Equals and GetHashCode
        /// check IsLeft first.
        /// </summary>
        public static Either<TLeft, TRight> Left(TLeft value) => new(true, value, default!);

        public static Either<TLeft, TRight> Right(TRight value) => new(false, default!, value);

        public bool IsLeft { get; }

        public T Unwrap<T>(Func<TLeft, T> onLeft, Func<TRight, T> onRight) => IsLeft ? onLeft(left) : onRight(right);

        public bool Equals(Either<TLeft, TRight>? other) =>
            other is not null && other.IsLeft == IsLeft
            && (IsLeft ? EqualityComparer<TLeft>.Default.Equals(left, other.left) : EqualityComparer<TRight>.Default.Equals(right, other.right));

        public override bool Equals(object? obj) => Equals(obj as Either<TLeft, TRight>);

        /// <summary>
        /// The side flag goes into the hash, as it does in Equals. Left(x) and Right(x) are
        /// unequal, so hashing them alike would only add collisions.
        /// </summary>
        public override int GetHashCode() => IsLeft ? HashCode.Combine(true, left) : HashCode.Combine(false, right);
    }

    public static class EitherExtensions
    {
        /// <summary>
        /// The right-hand delegate never runs, because only left instances pass the filter.
        /// </summary>
        public static IEnumerable<TLeft> GetLeftValues<TLeft, TRight>(this IEnumerable<Either<TLeft, TRight>> source) =>
            source.Where(e => e.IsLeft).Select(e => e.Unwrap(l => l, _ => default!));
    }
}
