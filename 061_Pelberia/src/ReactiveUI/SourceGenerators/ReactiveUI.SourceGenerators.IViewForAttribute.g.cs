#nullable enable
namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Query extensions for <see cref="global::ReactiveUI.IViewFor"/>.
    /// </summary>
    internal static class ReactiveUISourceGeneratorsExtensions
    {
        /// <summary>
        /// Registers views and view models with the dependency resolver.
        /// </summary>
        /// <param name="resolver">The dependency resolver.</param>
        [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
        public static void RegisterViewsForViewModelsSourceGenerated(this global::Splat.IMutableDependencyResolver resolver)
        {
            if (resolver == null)
            {
                throw new global::System.ArgumentNullException(nameof(resolver));
            }
        }
    }

    /// <summary>
    /// Used to automatically register classes that implement IViewFor with Splat's DependencyResolver with the specified resolution type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class IViewForAttribute : global::System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IViewForAttribute"/> class.
        /// </summary>
        /// <param name="viewModelType">The type of the viewmodel.</param>
        public IViewForAttribute(string viewModelType)
        {
        }

        /// <summary>
        /// Gets the resolution type for the registered view.
        /// </summary>
        public global::Splat.SplatRegistrationType RegistrationType { get; init; }

        /// <summary>
        /// Gets the resolution type for the registered view model.
        /// </summary>
        public global::Splat.SplatRegistrationType ViewModelRegistrationType { get; init; }
    }
}
