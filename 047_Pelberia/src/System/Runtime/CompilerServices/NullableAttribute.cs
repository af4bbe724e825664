/*
 * Internal NullableAttribute holding one flag byte per annotated type position in NullableFlags.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// The single-byte form wraps the value in a one-element array, so readers always find the
        /// flags in NullableFlags.
        /// </summary>
        public NullableAttribute(byte a)
        {
            NullableFlags = new byte[] { a };
        }

        /// <summary>
        /// The array is stored as given, not copied.
        /// </summary>
        public NullableAttribute(byte[] a)
        {
            NullableFlags = a;
        }
    }
}
