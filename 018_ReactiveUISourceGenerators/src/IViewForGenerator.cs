namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Helper extensions to allow Splat registrations.
/// </summary>
internal static class ReactiveUISourceGeneratorsExtensions
{
    /// <summary>
    /// Registers IViewFor implementations in Splat.
    /// </summary>
    /// <param name="resolver">A service resolver to use to do the registration.</param>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    public static void RegisterViewsForViewModelsSourceGenerated(this global::Splat.IMutableDependencyResolver resolver)
    {
        // A null resolver is rejected before anything else runs, so callers get an
        // ArgumentNullException naming the parameter rather than a failure later on.
        if (resolver is null)
        {
            throw new global::System.ArgumentNullException(nameof(resolver));
        }
    }
}

/// <summary>
/// Defines metadata about a class that implements IViewFor.
/// </summary>
/// <typeparam name="T">The type of ViewModel.</typeparam>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class IViewForAttribute<T> : System.Attribute
{
    /// <summary>
    /// Gets or sets the registration type for Splat.
    /// </summary>
    public SplatRegistrationType RegistrationType { get; init; }

    /// <summary>
    /// Gets or sets the registration type for the ViewModel in Splat.
    /// </summary>
    public SplatRegistrationType ViewModelRegistrationType { get; init; }
}

/// <summary>
/// Non-generic counterpart of IViewForAttribute&lt;T&gt; that takes the view model type as a string
/// instead of a type argument. It carries the same two Splat registration settings, so both forms
/// can be configured the same way.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class IViewForAttribute(string viewModelType) : System.Attribute
{
    /// <summary>
    /// Gets or sets the registration type for Splat.
    /// </summary>
    public SplatRegistrationType RegistrationType { get; init; }

    /// <summary>
    /// Gets or sets the registration type for the ViewModel in Splat.
    /// </summary>
    public SplatRegistrationType ViewModelRegistrationType { get; init; }
}
