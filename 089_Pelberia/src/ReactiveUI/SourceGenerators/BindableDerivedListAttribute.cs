namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Marks a property as a bindable derived list.
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class BindableDerivedListAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the access of the generated property. The default is <see cref="AccessModifier.Public"/>.
        /// </summary>
        public PropertyAccessModifier AccessModifier { get; init; }
    }
}
