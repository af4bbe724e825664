using System.CodeDom.Compiler;

// ReSharper disable once CheckNamespace
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Allows for generating a Reactive Property for the given target.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
internal sealed class ReactiveAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReactiveAttribute"/> class.
    /// </summary>
    /// <param name="alsoNotify">Other properties that it will notify about when changing.</param>
    public ReactiveAttribute(params string[] alsoNotify) => AlsoNotify = alsoNotify;

    /// <summary>
    /// Gets or sets the access modifier for the setter.
    /// </summary>
    /// <value>
    /// The access modifier.
    /// </value>
    public AccessModifier SetModifier { get; init; }

    /// <summary>
    /// Gets the properties to notify.
    /// </summary>
    /// <value>
    /// This is the property that it will notify about when changing.
    /// </value>
    public string[] AlsoNotify { get; }

    /// <summary>
    /// Gets or sets the inheritance.
    /// </summary>
    /// <value>
    /// The inheritance.
    /// </value>
    public InheritanceModifier Inheritance { get; init; }

    /// <summary>
    /// Gets or sets a value indicating whether [use required].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [use required]; otherwise, <c>false</c>.
    /// </value>
    public bool UseRequired { get; init; }
}
