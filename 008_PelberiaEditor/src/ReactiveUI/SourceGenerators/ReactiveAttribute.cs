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
#pragma warning disable S3903
internal sealed class ReactiveAttribute(params string[] alsoNotify) : Attribute
#pragma warning restore S3903
{
	/// <summary>
	/// Gets the access modifier.
	/// </summary>
	public AccessModifier SetModifier { get; init; } = AccessModifier.Public;

	/// <summary>
	/// Gets the inheritance modifier for the reactive command.
	/// </summary>
	public InheritanceModifier Inheritance { get; init; } = InheritanceModifier.None;

	/// <summary>
	/// Gets a value indicating whether use use required.
	/// </summary>
	public bool UseRequired { get; init; }

	/// <summary>
	/// Gets also notify.
	/// </summary>
	public string[] AlsoNotify { get; } = alsoNotify;
}
