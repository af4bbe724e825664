#pragma warning disable CODE_ACTION
#pragma warning disable HAA0201
#pragma warning disable HAA0601
#pragma warning disable S1118
#pragma warning disable SA1309
#pragma warning disable RS1035
#pragma warning disable CS1734
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Enum for access modifier.
/// </summary>
internal enum AccessModifier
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

    /// <summary>
    /// The init.
    /// </summary>
    Init,
}
