/*
 * Internal enums for access, inheritance and property access modifiers and Splat registration
 * kinds. Init appears only in AccessModifier, not in PropertyAccessModifier.
 */
namespace ReactiveUI.SourceGenerators;

internal enum AccessModifier
{
    Public,
    Protected,
    Internal,
    Private,
    InternalProtected,
    PrivateProtected,
    Init
}

internal enum InheritanceModifier
{
    None,
    Virtual,
    Override,
    New
}

internal enum PropertyAccessModifier
{
    Public,
    Protected,
    Internal,
    Private,
    InternalProtected,
    PrivateProtected
}

internal enum SplatRegistrationType
{
    None,
    LazySingleton,
    Constant,
    PerRequest
}
