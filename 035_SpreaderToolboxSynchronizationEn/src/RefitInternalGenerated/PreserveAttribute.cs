#pragma warning disable
using System;

namespace SpreaderToolbox.Synchronization.Entities.RefitInternalGenerated
{
    [AttributeUsage(AttributeTargets.Field |
                    AttributeTargets.Property |
                    AttributeTargets.Method |
                    AttributeTargets.Parameter |
                    AttributeTargets.Delegate |
                    AttributeTargets.Constructor |
                    AttributeTargets.Enum |
                    AttributeTargets.Interface |
                    AttributeTargets.Event |
                    AttributeTargets.Class |
                    AttributeTargets.Struct,
                    AllowMultiple = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// Public fields, so they can be set as named arguments, e.g. [Preserve(AllMembers =
        /// true)]; both default to false.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
