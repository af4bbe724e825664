using System.CodeDom.Compiler;
using Microsoft.CodeAnalysis;
using ReactiveUI;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Code generation attribute for source generator support for the <see cref="IObservable&lt;T&gt;"/> pattern.
/// </summary>
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes", Justification = "The attribute is incremental source generator target.")]
internal sealed class BindableDerivedListAttribute : Attribute
{
    /// <summary>
    /// The access modifier.
    /// </summary>
    public PropertyAccessModifier AccessModifier { get; init; } = PropertyAccessModifier.Public;
}
