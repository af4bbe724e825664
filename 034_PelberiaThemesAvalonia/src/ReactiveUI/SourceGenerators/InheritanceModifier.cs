namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Inheritance modifier.
/// </summary>
internal enum InheritanceModifier
{
    /// <summary>
    /// No modifier.
    /// </summary>
    None,

    /// <summary>
    /// Virtual modifier.
    /// </summary>
    Virtual,

    /// <summary>
    /// Override modifier.
    /// </summary>
    Override,

    /// <summary>
    /// New modifier.
    /// </summary>
    New,
}
