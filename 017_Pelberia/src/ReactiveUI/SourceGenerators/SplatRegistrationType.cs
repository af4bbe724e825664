namespace ReactiveUI.SourceGenerators;

/// <summary>
/// The <see cref="SplatRegistrationType"/> type.
/// </summary>
internal enum SplatRegistrationType
{
    /// <summary>
    /// None.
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
    /// Per-request.
    /// </summary>
    PerRequest
}
