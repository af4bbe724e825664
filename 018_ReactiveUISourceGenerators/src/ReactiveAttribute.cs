namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Defines a source generated observable property to be used to have an easier time constructing properties that use WhenAnyValue.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
internal sealed class ReactiveAttribute(params string[] alsoNotify)
    : System.Attribute
{
    /// <summary>
    /// Gets or sets the private set modifier for the property. Only applies to fields.
    /// </summary>
    public AccessModifier SetModifier { get; init; }

    /// <summary>
    /// Gets or sets the inheritance modifier to use to declare the property.
    /// </summary>
    public InheritanceModifier Inheritance { get; init; }

    /// <summary>
    /// Gets or sets a value indicating whether to use the `required` modifier for the generated property.
    /// </summary>
    public bool UseRequired { get; init; }

    /// <summary>
    /// Gets the dependent fields that should also have notification raised (such as a calculated property that relies on this property).
    /// </summary>
    public string[] AlsoNotify { get; } = alsoNotify;
}

/// <summary>
/// Attribute for generating a ReactiveObject after the fact.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class IReactiveObjectAttribute : System.Attribute
{
}
