/*
 * Declares an attribute with no behavior of its own that can be placed on most member kinds,
 * carrying two settable boolean flags, AllMembers and Conditional.
 */
namespace SpreaderToolbox.Synchronization.RefitInternalGenerated
{
    using global::System;
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
