using System.CodeDom.Compiler;

// ReSharper disable once CheckNamespace
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// An attribute that generates a IViewFor interface.
/// </summary>
/// <typeparam name="T">The type embedded in IViewFor.</typeparam>
[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
internal sealed class IViewForAttribute<T> : Attribute
{
    /// <summary>
    /// Gets or sets the registration approach for the View.
    /// </summary>
    public SplatRegistrationType RegistrationType { get; init; }

    /// <summary>
    /// Gets or sets the registration approach for the ViewModel.
    /// </summary>
    public SplatRegistrationType ViewModelRegistrationType { get; init; }
}

/// <summary>
/// An attribute that generates a IViewFor interface.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
internal sealed class IViewForAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IViewForAttribute"/> class.
    /// </summary>
    /// <param name="viewModelType">The ViewModel type name.</param>
#pragma warning disable IDE0060
    public IViewForAttribute(string viewModelType)
#pragma warning restore IDE0060
    {
    }

    /// <summary>
    /// Gets or sets the registration approach for the View.
    /// </summary>
    public SplatRegistrationType RegistrationType { get; init; }

    /// <summary>
    /// Gets or sets the registration approach for the ViewModel.
    /// </summary>
    public SplatRegistrationType ViewModelRegistrationType { get; init; }
}

/// <summary>
/// Source Generator extensions.
/// </summary>
internal static class ReactiveUISourceGeneratorsExtensions
{
    /// <summary>
    /// Registers diagnostic information for views for view models using source generation.
    /// </summary>
    /// <param name="resolver">The resolver to use.</param>
    /// <exception cref="ArgumentNullException"> is <paramref name="resolver"/> null.</exception>
    [GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    public static void RegisterViewsForViewModelsSourceGenerated(this global::Splat.IMutableDependencyResolver resolver)
    {
        if (resolver is null)
        {
            throw new ArgumentNullException(nameof(resolver));
        }
    }
}
