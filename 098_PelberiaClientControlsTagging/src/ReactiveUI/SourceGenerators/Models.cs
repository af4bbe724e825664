/*
 * Internal enums with fixed numeric values naming access modifiers, Splat registration kinds,
 * property access modifiers and inheritance modifiers.
 */
namespace ReactiveUI.SourceGenerators;

internal enum AccessModifier
{
    Public = 0,
    Protected = 1,
    Internal = 2,
    Private = 3,
    InternalProtected = 4,
    PrivateProtected = 5,
    /// <summary>
    /// Init appears only here; PropertyAccessModifier stops at PrivateProtected.
    /// </summary>
    Init = 6,
}

internal enum SplatRegistrationType
{
    None = 0,
    LazySingleton = 1,
    Constant = 2,
    PerRequest = 3,
}

internal enum PropertyAccessModifier
{
    Public = 0,
    Protected = 1,
    Internal = 2,
    Private = 3,
    InternalProtected = 4,
    PrivateProtected = 5
}

internal enum InheritanceModifier
{
    None = 0,
    Virtual = 1,
    Override = 2,
    New = 3,
}
