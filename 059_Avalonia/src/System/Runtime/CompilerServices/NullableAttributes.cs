/*
 * Internal NullableAttribute that sets NullableFlags from either a single byte or a
 * caller-supplied byte array, limited to one use per target and not inherited.
 */
#pragma warning disable

// ReSharper disable once CheckNamespace

#nullable enable

namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public NullableAttribute(byte e)
        {
            // Wraps the single byte in a one-element array.
            NullableFlags = new byte[] { e };
        }

        /// <summary>
        /// Array form, for when several flags are given at once.
        /// </summary>
        public NullableAttribute(byte[] e)
        {
            NullableFlags = e;
        }
    }
}
