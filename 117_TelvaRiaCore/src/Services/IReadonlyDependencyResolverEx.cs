/*
 * Extends Splat's resolver to resolve services built from one parameter.
 */
using Splat;

namespace TelvaRia.Core.Services;

public interface IReadonlyDependencyResolverEx : IReadonlyDependencyResolver
{
    TService GetService<TService, TParameter>(TParameter parameter);
}
