/*
 * Tells a view cache whether to keep a view: yes when either the current or the next view is one
 * of three video view types.
 */
using ReactiveUI;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.App.Services;

public sealed class CacheViewConfiguration : ICacheViewConfiguration
{
    public bool ShouldCacheView(IViewFor view, IViewFor nextView)
    {
        // If either side is a video view, the view is cached. Both being non-video views is the
        // only case that returns false.
        if (view is VideoView or MultiAngleVideoView or SideBySideVideoView ||
            nextView is VideoView or MultiAngleVideoView or SideBySideVideoView)
        {
            return true;
        }
        return false;
    }
}
