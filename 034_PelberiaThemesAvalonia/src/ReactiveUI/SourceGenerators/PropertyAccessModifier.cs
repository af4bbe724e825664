namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Access modifier.
/// </summary>
internal enum PropertyAccessModifier
{
    /// <summary>
    /// Public modifier.
    /// </summary>
    Public,

    /// <summary>
    /// Protected modifier.
    /// </summary>
    Protected,

    /// <summary>
    /// Internal modifier.
    /// </summary>
    Internal,

    /// <summary>
    /// Private modifier.
    /// </summary>
    Private,

    /// <summary>
    /// Internal protected modifier.
    /// </summary>
    InternalProtected,

    /// <summary>
    /// Private protected modifier.
    /// </summary>
    PrivateProtected,
}
