#pragma warning disable
namespace System.Runtime.CompilerServices
{
    using System;

    /// <summary>
    /// Indicates whether the annotated construct admits null values.
    /// </summary>
    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Indicates whether null values are allowed, not allowed, or unknown.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Initializes the attribute with a single non-shared flag.
        /// Indicates whether the annotated construct admits null values.
        /// </summary>
        public NullableAttribute(byte a) => NullableFlags = new byte[] { a };

        /// <summary>
        /// Initializes the attribute with shared flag, if needed. 
        /// Indicates whether the annotated construct admits null values,
        /// and shared flag, used to annotate typar or array.
        /// </summary>
        public NullableAttribute(byte[] a) => NullableFlags = a;
    }

    /// <summary>
    /// Initializes the context with a single flag.
    /// Indicates whether the annotated constructs admit null values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Indicates whether null values are allowed, not allowed, or unknown.
        /// </summary>
        public readonly Byte Flag;

        /// <summary>
        /// Initializes the context with a single flag.
        /// Indicates whether the annotated constructs admit null values.
        /// </summary>
        public NullableContextAttribute(byte a) => Flag = a;
    }

    /// <summary>
    /// Declares a module-level ref safety rules attribute for target frameworks that do not define
    /// it. The compiler stores the rules version number in it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The version of the ref safety rules that the module was compiled under.
        /// </summary>
        public readonly Int32 Version;

        public RefSafetyRulesAttribute(int a) => this.Version = a;
    }
}
#pragma warning restore
