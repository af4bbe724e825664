using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;
using ReactiveUI;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Code generation attribute for source generator support for the <see cref="IReactiveObject"/> pattern.
/// </summary>
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
[SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes", Justification = "The attribute is incremental source generator target.")]
#pragma warning disable S3903
internal sealed class IReactiveObjectAttribute : Attribute
#pragma warning restore S3903
{
}
