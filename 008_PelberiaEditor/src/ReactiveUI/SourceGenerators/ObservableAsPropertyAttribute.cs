using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;
using ReactiveUI;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Code generation attribute for source generator support for the <see cref="ObservableAsPropertyHelper{T}"/> pattern.
/// </summary>
[GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes", Justification = "The attribute is incremental source generator target.")]
#pragma warning disable S3903
internal sealed class ObservableAsPropertyAttribute : Attribute
#pragma warning restore S3903
{
	/// <summary>
	/// Gets or sets the name of the property.
	/// </summary>
	public string PropertyName { get; init; } = null!;

	/// <summary>
	/// Gets a value indicating whether if the call is read-only.
	/// </summary>
	public bool ReadOnly { get; init; } = true;

	/// <summary>
	/// Gets a value indicating whether to use a protected setter.
	/// </summary>
	public bool UseProtected { get; init; }

	/// <summary>
	/// Gets the inheritance modifier for the property.
	/// </summary>
	public InheritanceModifier Inheritance { get; init; } = InheritanceModifier.None;

	/// <summary>
	/// Gets or sets the initial value of the observable as property. This is used to set the initial value of the property.
	/// </summary>
	public string? InitialValue { get; init; }
}
