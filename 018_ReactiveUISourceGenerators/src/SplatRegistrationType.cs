namespace ReactiveUI.SourceGenerators;

/// <summary>
/// The type of registration to use when registering in Splat.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
internal enum SplatRegistrationType
{
    /// <summary>
    /// No registration.
    /// </summary>
    None = 0,

    /// <summary>
    /// A lazy single instance.
    /// </summary>
    LazySingleton = 1,

    /// <summary>
    /// A single instance.
    /// </summary>
    Constant = 2,

    /// <summary>
    /// A per-request creation.
    /// </summary>
    PerRequest = 3
}
