namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Splat Registration kind.
/// </summary>
internal enum SplatRegistrationType
{
    /// <summary>
    /// No registration type.
    /// </summary>
    None,

    /// <summary>
    /// Lazy singleton.
    /// </summary>
    LazySingleton,

    /// <summary>
    /// Constant value.
    /// </summary>
    Constant,

    /// <summary>
    /// Value is per request.
    /// </summary>
    PerRequest,
}
