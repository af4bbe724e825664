namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Registration type.
/// </summary>
internal enum SplatRegistrationType
{
    /// <summary>
    /// None.
    /// </summary>
    None,

    /// <summary>
    /// Use the <see cref="global::Splat.IMutableDependencyResolver.RegisterLazySingleton{TService}(Func{TService}, string?)"/> method to register the service.
    /// </summary>
    LazySingleton,

    /// <summary>
    /// Use the <see cref="global::Splat.IMutableDependencyResolver.RegisterConstant{TService}(TService, string?)"/> method to register the service.
    /// </summary>
    Constant,

    /// <summary>
    /// Use the <see cref="global::Splat.IMutableDependencyResolver.Register{TService}(Func{TService}, string?)"/> method to register the service.
    /// </summary>
    PerRequest,
}
