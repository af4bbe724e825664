namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Registration type for Splat.
/// </summary>
internal enum SplatRegistrationType
{
    /// <summary>
    /// Not specified.
    /// </summary>
    None,

    /// <summary>
    /// Lazy singleton.
    /// </summary>
    LazySingleton,

    /// <summary>
    /// Constant.
    /// </summary>
    Constant,

    /// <summary>
    /// Per request.
    /// </summary>
    PerRequest
}
