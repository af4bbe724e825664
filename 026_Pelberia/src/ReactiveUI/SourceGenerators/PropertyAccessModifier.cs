using System;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Enum for property access modifier.
/// </summary>
internal enum PropertyAccessModifier
{
    /// <summary>
    /// The public.
    /// </summary>
    Public,

    /// <summary>
    /// The protected.
    /// </summary>
    Protected,

    /// <summary>
    /// The internal.
    /// </summary>
    Internal,

    /// <summary>
    /// The private.
    /// </summary>
    Private,

    /// <summary>
    /// The internal protected.
    /// </summary>
    InternalProtected,

    /// <summary>
    /// The private protected.
    /// </summary>
    PrivateProtected,
}
