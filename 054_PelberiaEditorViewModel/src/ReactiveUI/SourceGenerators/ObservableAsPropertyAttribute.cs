using System.CodeDom.Compiler;

// ReSharper disable once CheckNamespace
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Allows for generating a ObservableAsPropertyHelper for the given target.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
internal sealed class ObservableAsPropertyAttribute : Attribute
{
    /// <summary>
    /// Gets or sets the name of the property.
    /// </summary>
    /// <value>
    /// The name of the property.
    /// </value>
    public string PropertyName { get; init; }

    /// <summary>
    /// Gets or sets a value indicating whether [use protected].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [use protected]; otherwise, <c>false</c>.
    /// </value>
    public bool UseProtected { get; init; }

    /// <summary>
    /// Gets or sets the inheritance.
    /// </summary>
    /// <value>
    /// The inheritance.
    /// </value>
    public InheritanceModifier Inheritance { get; init; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has a read only setter.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has a read only setter; otherwise, <c>false</c>.
    /// </value>
    public bool ReadOnly { get; init; } = true;

    /// <summary>
    /// Gets or sets the initial value to use in the property.
    /// </summary>
    /// <value>
    /// The initial value.
    /// </value>
    public string InitialValue { get; init; }
}
