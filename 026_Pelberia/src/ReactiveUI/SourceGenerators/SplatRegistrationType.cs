#pragma warning disable HAA0202
#pragma warning disable S1104
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// An enum for registration type.
/// </summary>
internal enum SplatRegistrationType
{
    /// <summary>
    /// A none.
    /// </summary>
    None,

    /// <summary>
    /// A lazy Singleton.
    /// </summary>
    LazySingleton,

    /// <summary>
    /// Register a constant.
    /// </summary>
    Constant,

    /// <summary>
    /// Register a per request.
    /// </summary>
    PerRequest,
}
