using System.CodeDom.Compiler;

namespace ReactiveUI.SourceGenerators.WinForms
{
    /// <summary>
    /// View Model Control Host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    [GeneratedCode("ReactiveUI.SourceGenerators.ViewModelControlHostGenerator", "3.0.0.0")]
    internal sealed class ViewModelControlHostAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelControlHostAttribute"/> class.
        /// </summary>
        /// <param name="baseType">Base type for the generated object.</param>
        public ViewModelControlHostAttribute(string baseType)
        {
        }
    }
}
