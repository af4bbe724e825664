using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;
using ReactiveUI;
using Splat;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Code generation attribute for source generator support for the <see cref="ReactiveCommand{TParam,TResult}"/> pattern.
/// </summary>
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
[SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes", Justification = "The attribute is incremental source generator target.")]
internal sealed class ReactiveCommandAttribute : Attribute
{
	/// <summary>
	/// Gets which this reactive command can execute.
	/// </summary>
	public string? CanExecute { get; init; }


	/// <summary>
	/// Gets the output scheduler should the command be created with.
	/// </summary>
	public string? OutputScheduler { get; init; }

	/// <summary>
	/// Gets a value indicating whether run in the background.
	/// </summary>
	public bool RunInBackground { get; init; }

	/// <summary>
	/// Gets the access modifier for the generated command property.
	/// </summary>
	public PropertyAccessModifier AccessModifier { get; init; } = PropertyAccessModifier.Public;
}
