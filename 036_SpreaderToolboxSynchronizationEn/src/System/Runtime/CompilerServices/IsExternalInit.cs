/*
 * Declares, as internal types, the attributes the C# language uses to record nullable reference
 * annotations in metadata, plus the Microsoft.CodeAnalysis embedded marker. This lets projects
 * build nullable-aware code on targets whose libraries lack these types.
 */
namespace System.Runtime.CompilerServices
{
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
   internal sealed class NullableContextAttribute : Attribute
   {
      /// <summary>
      /// One byte giving the default nullability for a whole type or member.
      /// </summary>
      public readonly byte Flag;

      public NullableContextAttribute(byte e) => Flag = e;
   }
   
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
   internal sealed class NullableAttribute : Attribute
   {
      /// <summary>
      /// One flag per type component, in order, when a single byte cannot describe them all.
      /// </summary>
      public readonly byte[] NullableFlags;

      /// <summary>
      /// A single byte applies the same nullability to every component.
      /// </summary>
      public NullableAttribute(byte e) => NullableFlags = new byte[] { e };

      public NullableAttribute(byte[] e) => NullableFlags = e;
   }
}

namespace Microsoft.CodeAnalysis
{
   using System;

   /// <summary>
   /// Marks a type as local to this assembly rather than shared framework API.
   /// </summary>
   internal sealed class EmbeddedAttribute : Attribute
   {
   }
}
