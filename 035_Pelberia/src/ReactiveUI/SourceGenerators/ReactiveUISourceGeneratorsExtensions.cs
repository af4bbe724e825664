using System;
using Splat;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// ReactiveUI SourceGeneratorsExtensions.
/// </summary>
internal static class ReactiveUISourceGeneratorsExtensions
{
    /// <summary>
    /// Registers the views for view models source generated.
    /// </summary>
    /// <param name="resolver">The resolver.</param>
    /// <exception cref="global::System.ArgumentNullException">resolver</exception>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    public static void RegisterViewsForViewModelsSourceGenerated(this IMutableDependencyResolver resolver)
    {
        // Throws on a null resolver before any registration is attempted.
        if (resolver is null)
        {
            throw new ArgumentNullException(nameof(resolver));
        }
    }
}
