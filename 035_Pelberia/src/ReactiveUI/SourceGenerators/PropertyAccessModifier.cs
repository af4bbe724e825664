/*
 * Enumerates six C# access levels, without AccessModifier's Init value.
 */
namespace ReactiveUI.SourceGenerators;

internal enum PropertyAccessModifier
{
    Public,
    Protected,
    Internal,
    Private,
    InternalProtected,
    PrivateProtected
}
