namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Indicates whether a symbol should have a virtual modifier applied.
/// </summary>
internal enum InheritanceModifier
{
    /// <summary>
    /// No modifier will be applied.
    /// </summary>
    None,

    /// <summary>
    /// The symbol should be virtual, for subclassing.
    /// </summary>
    Virtual,

    /// <summary>
    /// The symbol should override an existing virtual.
    /// </summary>
    Override,

    /// <summary>
    /// Indicates no inheritance modifier should be applied and the base class member should be hidden.
    /// </summary>
    New,
}
