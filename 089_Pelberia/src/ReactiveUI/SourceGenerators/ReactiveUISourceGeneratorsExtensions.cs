namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>ReactiveUI source generators extension methods.</summary>
    internal static class ReactiveUISourceGeneratorsExtensions
    {
        /// <summary>
        /// Register all views into splat.
        /// </summary>
        /// <param name="resolver">The resolver.</param>
        /// <exception cref="ArgumentNullException">resolver.</exception>
        [GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
        public static void RegisterViewsForViewModelsSourceGenerated(this Splat.IMutableDependencyResolver resolver)
        {
            if (resolver == null)
            {
                throw new ArgumentNullException(nameof(resolver));
            }
        }
    }
}
