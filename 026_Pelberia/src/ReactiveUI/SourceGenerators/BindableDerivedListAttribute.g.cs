#pragma warning disable
namespace ReactiveUI.SourceGenerators
{
    using System;

    /// <summary>
    /// Marks a <see langword="field"/> as a reactive derived list member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    sealed class BindableDerivedListAttribute : Attribute
    {
        /// <summary>
        /// Gets the <see cref="PropertyAccessModifier"/> for the public property.
        /// If not set, the default value is always <see cref="PropertyAccessModifier.Public"/>.
        /// </summary>
        public PropertyAccessModifier AccessModifier { get; init; }
    }
}
