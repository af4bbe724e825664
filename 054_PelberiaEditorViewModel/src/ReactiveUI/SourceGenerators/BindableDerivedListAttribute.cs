using System.CodeDom.Compiler;

// ReSharper disable once CheckNamespace
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Allows for generating a BindableDerivedList for the given target.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
internal sealed class BindableDerivedListAttribute : Attribute
{
    /// <summary>
    /// Gets or sets the access modifier.
    /// </summary>
    /// <value>
    /// The access modifier.
    /// </value>
    public PropertyAccessModifier AccessModifier { get; init; }
}
