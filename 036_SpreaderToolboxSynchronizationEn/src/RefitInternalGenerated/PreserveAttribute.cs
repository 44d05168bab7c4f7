// auto generated, do not modify it

#pragma warning disable
#nullable enable

using System;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.RefitInternalGenerated
{
    /// <summary>
    /// Marker attribute within the generated namespace. Conditional limits preservation to types
    /// that are instantiated, and AllMembers asks for every member to be kept.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    sealed class PreserveAttribute : Attribute
    {
        //
        // Summary:
        //     Flag to say that we need to preserve the associated members only if the containing
        //     type is also instantiated
        public bool Conditional;
        //
        // Summary:
        //     Flag to specify if we need to preserve the associated members of a type
        public bool AllMembers;
    }
}
