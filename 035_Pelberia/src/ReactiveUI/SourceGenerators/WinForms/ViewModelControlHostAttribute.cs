namespace ReactiveUI.SourceGenerators.WinForms;

/// <summary>
/// View Model Control Host.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.ViewModelControlHostGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
internal sealed class ViewModelControlHostAttribute : global::System.Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ViewModelControlHostAttribute"/> class.
    /// </summary>
    /// <param name="baseType">The base class.</param>
    public ViewModelControlHostAttribute(string baseType) { }
}
