/*
 * Holds one nullability flag for classes, delegates, interfaces, structs and methods.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Delegate |
        AttributeTargets.Interface |
        AttributeTargets.Struct |
        AttributeTargets.Method,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Stores the flag unchanged in Flag.
        /// </summary>
        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
}
