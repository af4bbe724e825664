namespace ReactiveUI.SourceGenerators;

/// <summary>
/// An automatically generated helper for <code>ReactiveNotifyPropertyChanged</code>.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
internal sealed class ObservableAsPropertyAttribute : global::System.Attribute
{
    /// <summary>
    /// Gets the default property name to be generated must not be the same as another property.
    /// If not overridden the generated property will be as follows:
    /// [RPFN] -> RPFN
    /// RPFNa -> A
    /// RPFN_A -> A
    /// RPFNAa -> AA
    /// RPFN_Aa -> Aa
    /// RPFN_AA -> AA.
    /// </summary>
    public string PropertyName { get; init; }

    /// <summary>
    /// Gets a value indicating whether make the raw property (ObservableAsProperty) have a protected access level.
    /// </summary>
    public bool UseProtected { get; init; }

    /// <summary>
    /// Gets a value indicating whether [read only] (default: true).
    /// </summary>
    public bool ReadOnly { get; init; } = true;

    /// <summary>
    /// Gets the inheritance modifier to be applied on the generated method (default: NonInheritable, which generates "sealed").
    /// </summary>
    public InheritanceModifier Inheritance { get; init; }

    /// <summary>
    /// Gets the initial value.
    /// </summary>
    public string InitialValue { get; init; }
}
