namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Attribute added to views to automatically register IViewFor types.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
internal sealed class IViewForAttribute : global::System.Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IViewForAttribute"/> class.
    /// </summary>
    /// <param name="viewModelType">The view model type.</param>
    public IViewForAttribute(string viewModelType) { }

    /// <summary>Gets the IViewFor and IViewFor contract registration type.</summary>
    public SplatRegistrationType RegistrationType { get; init; }

    /// <summary>Gets the view model registration type.</summary>
    public SplatRegistrationType ViewModelRegistrationType { get; init; }
}
