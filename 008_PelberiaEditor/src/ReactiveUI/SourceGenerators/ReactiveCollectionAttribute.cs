using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;
using ReactiveUI;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Code generation attribute for source generator support for the <see cref="ICommand"/> pattern.
/// </summary>
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes", Justification = "The attribute is incremental source generator target.")]
internal sealed class ReactiveCollectionAttribute : Attribute
{
}
