namespace ReactiveUI.SourceGenerators;

/// <summary>
/// The access modifier for a property.
/// </summary>
internal enum PropertyAccessModifier
{
    /// <summary>
    /// The symbol is public.
    /// </summary>
    Public,

    /// <summary>
    /// The symbol is protected.
    /// </summary>
    Protected,

    /// <summary>
    /// The symbol is internal.
    /// </summary>
    Internal,

    /// <summary>
    /// The symbol is private.
    /// </summary>
    Private,

    /// <summary>
    /// The symbol is internal or protected.
    /// </summary>
    InternalProtected,

    /// <summary>
    /// The symbol is private protected.
    /// </summary>
    PrivateProtected,
}
