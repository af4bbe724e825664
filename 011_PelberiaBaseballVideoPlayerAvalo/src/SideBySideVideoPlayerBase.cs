using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Baseball.Video.Localization;
using Pelberia.Baseball.VideoPlayer.Avalonia.Factories;
using Pelberia.Common.Security;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// The two-pane player: the multi-angle player whose panes play, pause, seek and sync one by one,
/// as <see cref="ISideBySideVideoPlayer"/> offers them.
/// </summary>
public abstract class SideBySideVideoPlayerBase : MultiAnglesVideoPlayerBase, ISideBySideVideoPlayer
{
    protected SideBySideVideoPlayerBase(IVideoConfigurationProvider configuration,
        IAuthenticationService authenticationService,
        IVideoLocalizationService localizationService,
        IFFMEVideoPlayerFactory videoPlayerFactory) :
        base(configuration, authenticationService, localizationService, videoPlayerFactory)
    {
    }
}
