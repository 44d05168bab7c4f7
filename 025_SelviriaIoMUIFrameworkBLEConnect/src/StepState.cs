using System;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Progress of a step. States compare by kind only, so a state failed with any scope equals
    /// <see cref="Failed"/>; the scope tells where a failure lies.
    /// </summary>
    internal sealed class StepState : IEquatable<StepState>
    {
        private enum Kind : byte
        {
            PENDING,
            ACTIVE,
            SUCCESSFUL,
            FAILED,
        }

        public static readonly StepState Pending = new(Kind.PENDING, Scope.GENERIC);
        public static readonly StepState Active = new(Kind.ACTIVE, Scope.GENERIC);
        public static readonly StepState Successful = new(Kind.SUCCESSFUL, Scope.GENERIC);
        public static readonly StepState Failed = new(Kind.FAILED, Scope.GENERIC);

        private readonly Kind kind;

        private StepState(Kind kind, Scope scope)
        {
            this.kind = kind;
            this.Scope = scope;
        }

        public Scope Scope { get; }

        public static StepState FailedWith(Scope scope) => new(Kind.FAILED, scope);

        public bool IsCompleted() => kind == Kind.SUCCESSFUL || kind == Kind.FAILED;

        /// <summary>
        /// Scope is ignored, so FailedWith(any scope) == Failed is true; compare Scope as well to
        /// tell failures apart.
        /// </summary>
        public bool Equals(StepState? other) => other is not null && other.kind == kind;

        public override bool Equals(object? obj) => Equals(obj as StepState);

        /// <summary>
        /// Hashes by kind only, to agree with Equals.
        /// </summary>
        public override int GetHashCode() => kind.GetHashCode();

        /// <summary>
        /// Two nulls are equal; null and a state are not.
        /// </summary>
        public static bool operator ==(StepState? left, StepState? right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(StepState? left, StepState? right) => !(left == right);

        /// <summary>
        /// Only a failed state shows its scope; a successful one prints just SUCCESSFUL.
        /// </summary>
        public override string ToString() => kind == Kind.FAILED ? $"{kind}({Scope})" : kind.ToString();
    }
}
