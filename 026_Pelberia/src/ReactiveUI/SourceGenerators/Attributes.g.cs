#pragma warning disable
namespace ReactiveUI.SourceGenerators
{
    using System;
    using Splat;
    /// <summary>
    /// Marks a class as a view models that implements IViewForAttribute interface which registers all views for viewmodels.
    /// </summary>
    /// <typeparam name="T">The view model type.</typeparam>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    sealed class IViewForAttribute<T> : Attribute
    {
        /// <summary>
        /// The registration type used in Splat where it can be Additive (default), RegisterLazySingleton, RegisterConstant
        /// </summary>
        public SplatRegistrationType RegistrationType { get; init; }

        /// <summary>
        /// The registration type used in Splat where it can be Additive (default), RegisterLazySingleton
        /// </summary>
        public SplatRegistrationType ViewModelRegistrationType { get; init; }
    }

    /// <summary>
    /// Marks a class as a view models that implements IViewForAttribute interface which registers all views for viewmodels.
    /// Provide viewModelType for the source generator to establish @IViewFor<@viewModelType> relationship instead of the default reflection usage.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    sealed class IViewForAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IViewForAttribute"/> class with view model type argument.
        /// </summary>
        /// <param name="viewModelType">The view model type.</param>
        public IViewForAttribute(string viewModelType)
        {
        }

        /// <summary>
        /// The registration type used in Splat where it can be Additive (default), RegisterLazySingleton, RegisterConstant
        /// </summary>
        public SplatRegistrationType RegistrationType { get; init; }

        /// <summary>
        /// The registration type used in Splat where it can be Additive (default), RegisterLazySingleton
        /// </summary>
        public SplatRegistrationType ViewModelRegistrationType { get; init; }
    }

    /// <summary>
    /// Source generator that register views for viewmodels.
    /// </summary>
    static class ReactiveUISourceGeneratorsExtensions
    {
        /// <summary>
        /// Registers a specific view type for a given viewmodel type in the dependency resolver.
        /// </summary>
        /// <param name="resolver">The dependency resolver instance.</param>
        [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
        public static void RegisterViewsForViewModelsSourceGenerated(this IMutableDependencyResolver resolver)
        {
            if (resolver is null)
            {
                throw new ArgumentNullException(nameof(resolver));
            }
        }
    }
}
