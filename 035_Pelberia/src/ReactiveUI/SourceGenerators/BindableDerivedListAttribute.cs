namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Marks a field for which a bindable derived list property is generated.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
internal sealed class BindableDerivedListAttribute : global::System.Attribute
{
    /// <summary>
    /// Gets the access modifier to be applied on the generated method (default: Public).
    /// </summary>
    public PropertyAccessModifier AccessModifier { get; init; }
}
