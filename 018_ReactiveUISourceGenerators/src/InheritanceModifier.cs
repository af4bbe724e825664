namespace ReactiveUI.SourceGenerators;

/// <summary>
/// The inheritance modifier to use to declare properties.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
internal enum InheritanceModifier : int
{
    /// <summary>
    /// No Modifier.
    /// </summary>
    None = 0,

    /// <summary>
    /// Virtual Modifier.
    /// </summary>
    Virtual = 1,

    /// <summary>
    /// Override Modifier.
    /// </summary>
    Override = 2,

    /// <summary>
    /// New Modifier.
    /// </summary>
    New = 3
}
