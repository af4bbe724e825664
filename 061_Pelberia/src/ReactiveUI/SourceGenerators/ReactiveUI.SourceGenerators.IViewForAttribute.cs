#pragma warning disable IDE0160 // Convert to file-scoped namespace
#nullable enable

namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Used to automatically register classes that implement IViewFor with Splat's DependencyResolver with the specified resolution type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class IViewForAttribute<T> : global::System.Attribute
    {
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
