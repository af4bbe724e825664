using System.CodeDom.Compiler;

namespace ReactiveUI.SourceGenerators.WinForms
{
    /// <summary>
    /// Routed Control host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    [GeneratedCode("ReactiveUI.SourceGenerators.RoutedControlHostGenerator", "3.0.0.0")]
    internal sealed class RoutedControlHostAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoutedControlHostAttribute"/> class.
        /// </summary>
        /// <param name="baseType">Base type for the generated object.</param>
        public RoutedControlHostAttribute(string baseType)
        {
        }
    }
}
