namespace ReactiveUI.SourceGenerators;

/// <summary>
/// An automatically generated helper for <code>ReactiveNotifyPropertyChanged</code>.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
internal sealed class ReactiveAttribute : global::System.Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReactiveAttribute"/> class.
    /// </summary>
    /// <param name="alsoNotify">Any other properties to notify.</param>
    public ReactiveAttribute(params string[] alsoNotify) => this.AlsoNotify = alsoNotify;

    /// <summary>
    /// Gets a set of other properties that will also be notified.
    /// </summary>
    public string[] AlsoNotify { get; }

    /// <summary>
    /// Gets the access modifier to be applied on the property's generated setter (default: Public).
    /// </summary>
    public AccessModifier SetModifier { get; init; }

    /// <summary>
    /// Gets the inheritance modifier to be applied on the generated method (default: NonInheritable, which generates "sealed").
    /// </summary>
    public InheritanceModifier Inheritance { get; init; }

    /// <summary>
    /// Gets a value indicating whether the generated property is marked as required.
    /// </summary>
    public bool UseRequired { get; init; }
}
