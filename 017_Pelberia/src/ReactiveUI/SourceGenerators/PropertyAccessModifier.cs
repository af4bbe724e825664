namespace ReactiveUI.SourceGenerators;

/// <summary>
/// The <see cref="PropertyAccessModifier"/> type.
/// </summary>
internal enum PropertyAccessModifier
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
    PrivateProtected
}
