namespace ReactiveUI.SourceGenerators;

/// <summary>
/// The <see cref="AccessModifier"/> type.
/// </summary>
internal enum AccessModifier
{
    /// <summary>
    /// Public.
    /// </summary>
    Public,

    /// <summary>
    /// Protected.
    /// </summary>
    Protected,

    /// <summary>
    /// Internal.
    /// </summary>
    Internal,

    /// <summary>
    /// Private.
    /// </summary>
    Private,

    /// <summary>
    /// Internal Protected.
    /// </summary>
    InternalProtected,

    /// <summary>
    /// Private Protected.
    /// </summary>
    PrivateProtected,

    /// <summary>
    /// Init.
    /// </summary>
    Init
}
