namespace ReactiveUI.SourceGenerators.WinForms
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
    /// [RoutedControlHost(baseType: "UserControl")]
    /// class MyView: UserControl
    /// {
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.RoutedControlHostGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class RoutedControlHostAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoutedControlHostAttribute" /> class.
        /// </summary>
        /// <param name="baseType">The base type that the ViewModel is hosted against.</param>
        public RoutedControlHostAttribute(string baseType)
        {
        }
    }
}
