/*
 * Declares the standard nullability annotation attribute in its usual namespace for the listed
 * targets.
 */
using System;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage (AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
  internal sealed class NullableAttribute : Attribute
  {
    public readonly byte[] NullableFlags;


    /// <summary>
    /// The single-byte form wraps its value in a one-element array, so NullableFlags is always an
    /// array.
    /// </summary>
    public NullableAttribute (byte l)
    {
      NullableFlags = new byte[] { l };
    }


    public NullableAttribute (byte[] l)
    {
      NullableFlags = l;
    }
  }
}
