/*
 * Declares the standard attribute carrying one default nullability flag for a whole type, method
 * or delegate scope.
 */
using System;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage (AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Struct | AttributeTargets.Delegate | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
  internal sealed class NullableContextAttribute : Attribute
  {
    public readonly byte Flag;


    public NullableContextAttribute (byte l)
    {
      Flag = l;
    }
  }
}
