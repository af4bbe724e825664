namespace ReactiveUI.SourceGenerators;

/// <summary>
/// The <see cref="InheritanceModifier"/> type.
/// </summary>
internal enum InheritanceModifier
{
    /// <summary>
    /// None.
    /// </summary>
    None,

    /// <summary>
    /// Virtual.
    /// </summary>
    Virtual,

    /// <summary>
    /// Override.
    /// </summary>
    Override,

    /// <summary>
    /// New.
    /// </summary>
    New
}
