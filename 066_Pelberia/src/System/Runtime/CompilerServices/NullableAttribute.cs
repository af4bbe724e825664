/*
 * Holds nullability flags for the listed targets; only one instance is allowed per target.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag is wrapped in a one-element array.
        /// </summary>
        public NullableAttribute(byte flags)
        {
            NullableFlags = new[] { flags };
        }

        /// <summary>
        /// The given array is stored as is.
        /// </summary>
        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
    }
}
