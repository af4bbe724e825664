using System.CodeDom.Compiler;

// ReSharper disable once CheckNamespace
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Allows for generating a ReactiveCommand for the given target.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
internal sealed class ReactiveCommandAttribute : Attribute
{
    /// <summary>
    /// Gets or sets the name of the can execute observable method / property.
    /// </summary>
    public string CanExecute { get; init; }

    /// <summary>
    /// Gets or sets the name of the output scheduler property.
    /// </summary>
    public string OutputScheduler { get; init; }

    /// <summary>
    /// Gets or sets a value indicating whether run in background.
    /// </summary>
    public bool RunInBackground { get; init; }

    /// <summary>
    /// Gets or sets the access modifier.
    /// </summary>
    public PropertyAccessModifier AccessModifier { get; init; }
}
