using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;
using ReactiveUI;
using Splat;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Code generation attribute for source generator support for the <see cref="IViewFor"/> pattern.
/// </summary>
[GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class IViewForAttribute : Attribute
{
	/// <summary>
	/// Initializes a new instance of the <see cref="IViewForAttribute"/> class.
	/// </summary>
	/// <param name="viewModelType">The ViewModel type name.</param>
	public IViewForAttribute(string viewModelType)
	{
	}

	/// <summary>
	/// Gets the registration type for the view.
	/// </summary>
	public SplatRegistrationType RegistrationType { get; init; }

	/// <summary>
	/// Gets the registration type for the view model.
	/// </summary>
	public SplatRegistrationType ViewModelRegistrationType { get; init; }
}

/// <summary>
/// Code generation attribute for source generator support for the <see cref="IViewFor"/> pattern with type reference.
/// </summary>
/// <typeparam name="T">The view model type.</typeparam>
[GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class IViewForAttribute<T> : Attribute
{
	/// <summary>
	/// Gets the registration type for the view.
	/// </summary>
	public SplatRegistrationType RegistrationType { get; init; }

	/// <summary>
	/// Gets the registration type for the view model.
	/// </summary>
	public SplatRegistrationType ViewModelRegistrationType { get; init; }
}

/// <summary>
/// Extension methods for source generated ReactiveUI.
/// </summary>
internal static class ReactiveUISourceGeneratorsExtensions
{
	/// <summary>
	/// Registers views for view models discovered by the source generator.
	/// </summary>
	/// <param name="resolver">The service pattern.</param>
	[GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
	public static void RegisterViewsForViewModelsSourceGenerated(this IMutableDependencyResolver resolver)
	{
		if (resolver is null)
		{
			throw new ArgumentNullException(nameof(resolver));
		}
	}
}
