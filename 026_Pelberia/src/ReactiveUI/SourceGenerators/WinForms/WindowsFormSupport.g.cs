#pragma warning disable
namespace ReactiveUI.SourceGenerators.WinForms
{
    using System;

    /// <summary>
    /// Marks a UserControl/Form class which routed view host is attached to it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.RoutedControlHostGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    sealed class RoutedControlHostAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoutedControlHostAttribute"/> class.
        /// </summary>
        /// <param name="baseType">Base type is either UserControl or Form.</param>
        public RoutedControlHostAttribute(string baseType)
        {
        }
    }

    /// <summary>
    /// Marks a RereactiveUserControl class which you want to add one way view model binding.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ViewModelControlHostGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    sealed class ViewModelControlHostAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelControlHostAttribute"/> class.
        /// </summary>
        /// <param name="baseType">
        /// Base type is either UserControl or Form.
        /// </param>
        public ViewModelControlHostAttribute(string baseType)
        {
        }
    }
}
