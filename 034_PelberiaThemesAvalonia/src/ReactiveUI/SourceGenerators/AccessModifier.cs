namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Modifiers.
/// </summary>
internal enum AccessModifier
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

    /// <summary>
    /// Initializer modifier.
    /// </summary>
    Init,
}
