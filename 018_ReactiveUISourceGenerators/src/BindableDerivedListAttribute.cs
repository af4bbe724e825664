namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Defines a source generated observable derived property to be used to have an easier time constructing derived property types.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
internal sealed class BindableDerivedListAttribute : System.Attribute
{
    /// <summary>
    /// Gets the access modifier of the property.
    /// The default value is <see cref="PropertyAccessModifier.Public"/>.
    /// </summary>
    public PropertyAccessModifier AccessModifier { get; init; }
}
