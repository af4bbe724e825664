namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Defines a source generated observable derived property to be used to have an easier time constructing derived property types.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
internal sealed class ObservableAsPropertyAttribute : System.Attribute
{
    /// <summary>
    /// Gets or sets the name of the generated property.
    /// </summary>
    public string PropertyName { get; init; }

    /// <summary>
    /// Gets or sets a value indicating whether the property is read-only.
    /// The default value is <see langword="true"/>.
    /// </summary>
    public bool ReadOnly { get; init; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether to generate a <see langword="protected"/> property instead of a <see langword="public"/> one.
    /// The default value is <see langword="false"/>.
    /// </summary>
    public bool UseProtected { get; init; }

    /// <summary>
    /// Gets or sets the inheritance modifier to use to declare the property.
    /// </summary>
    public InheritanceModifier Inheritance { get; init; }

    /// <summary>
    /// Gets or sets the initial value to use for the generated property.
    /// </summary>
    public string InitialValue { get; init; }
}
