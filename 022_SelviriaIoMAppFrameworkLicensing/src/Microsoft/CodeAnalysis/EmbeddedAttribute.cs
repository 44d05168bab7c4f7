using System;

#pragma warning disable

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates code is embedded into the current compilation
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
        /// <summary>
        /// Marks compiler-support types that are embedded in this assembly.
        /// </summary>
        public EmbeddedAttribute()
        {
        }
    }
}
