namespace ReactiveUI.SourceGenerators.WinForms;

/// <summary>
/// Routed Control Host.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.RoutedControlHostGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
internal sealed class RoutedControlHostAttribute : global::System.Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RoutedControlHostAttribute"/> class.
    /// </summary>
    /// <param name="baseType">The base class.</param>
    public RoutedControlHostAttribute(string baseType) { }
}
