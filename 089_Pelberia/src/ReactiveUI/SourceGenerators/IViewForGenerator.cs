namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Marks a class with a generic ReactiveUI interface to have additional
    /// code generated to support it. The additional code generated includes:
    ///
    /// - IViewFor{T} implementations to the view realized via `this` or `ContentControl`.
    /// - IActivatableView implementations were the base class is `ReactiveUserControl` or the view realized via `this` or `ContentControl`.
    /// - IPropertyBinderImplementation to the view realized via `this` or `ContentControl`.
    ///
    /// This code will be based inputted via the attribute IViewFor:
    ///
    /// ```
    /// [IViewFor{T}(RegistrationType = SplatRegistrationType.OnlyIfNotExists)]
    /// [IActivatableView]
    /// [ViewModelControlHost(baseType: "UserControl")]
    /// class MyView: UserControl
    /// {
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class IViewForAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IViewForAttribute"/> class.
        /// </summary>
        /// <param name="viewModelType">The viewmodel type when the code will be generated against.</param>
        public IViewForAttribute(string viewModelType)
        {
        }

        /// <summary>
        /// Gets the type of registration when View is used with Splat.
        /// Defaults to the parameterless splat constructor.
        /// </summary>
        public SplatRegistrationType RegistrationType { get; init; }

        /// <summary>
        /// Gets the type of view model registration when View is used with Splat.
        /// </summary>
        public SplatRegistrationType ViewModelRegistrationType { get; init; }
    }
}
