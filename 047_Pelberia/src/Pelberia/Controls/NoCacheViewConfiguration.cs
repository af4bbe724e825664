/*
 * Returns false from ShouldCacheView for every pair of views, so caching is declined each time.
 */
using Pelberia.Baseball.Core.Services;
using ReactiveUI;

namespace Pelberia.Controls
{
    public sealed class NoCacheViewConfiguration : ICacheViewConfiguration
    {
        public bool ShouldCacheView(ReactiveUI.IViewFor view, ReactiveUI.IViewFor nextView) => false;
    }
}
