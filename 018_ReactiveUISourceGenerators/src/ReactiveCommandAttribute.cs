namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Marks a method as a ReactiveCommand to be generated.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
internal sealed class ReactiveCommandAttribute : System.Attribute
{
    /// <summary>
    /// Gets or sets the CanExecute predicate used to declare the can-execute condition.
    /// </summary>
    public string CanExecute { get; init; }

    /// <summary>
    /// Gets or sets the output scheduler to use during command creation.
    /// </summary>
    public string OutputScheduler { get; init; }

    /// <summary>
    /// Gets or sets a boolean value indicating whether or not to run the command in the background.
    /// </summary>
    public bool RunInBackground { get; init; }

    /// <summary>
    /// Gets or sets the access modifier. The default value is <see cref="PropertyAccessModifier.Public"/>.
    /// </summary>
    public PropertyAccessModifier AccessModifier { get; init; }
}
