#nullable enable
namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Indicates a property for a field will be automatically generated with bindable derived list.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class BindableDerivedListAttribute : global::System.Attribute
    {
        /// <summary>
        /// Gets the access modifier to set for the property.
        /// </summary>
        public PropertyAccessModifier AccessModifier { get; init; }
    }
}
