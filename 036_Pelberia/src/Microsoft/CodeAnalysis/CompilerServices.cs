/*
 * Declares a member-less marker attribute and two attributes in System.Runtime.CompilerServices
 * that only store the byte flags passed to their constructors; all three are internal and sealed,
 * so they are visible only inside their own assembly.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface |
        AttributeTargets.Method | AttributeTargets.Struct,
        AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// One byte that applies to the whole annotated type or method; the constructor stores it
        /// unchanged.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }

    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter |
        AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue,
        AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b)
        {
            // The single-byte constructor wraps its value in a one-element array, so readers use
            // NullableFlags the same way for one flag or many.
            NullableFlags = new[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            // The array is stored by reference, so later changes to the caller's array show
            // through here, and a null argument leaves NullableFlags null.
            NullableFlags = b;
        }
    }
}
