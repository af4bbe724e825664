using System;
using System.Reactive;
using System.Reactive.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Baseball.Video.Localization;
using Pelberia.Baseball.VideoPlayer.Avalonia.Factories;
using Pelberia.Common;
using Pelberia.Common.Collections;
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

    /// <summary>
    /// The pane that takes the data filter's camera angle: null for none, -1 for every pane.
    /// </summary>
    internal int? ForceSetCameraAngleFilterAnglesPlayerIndex { get; set; }

    // As in the multi-angle player, the two panes take no asset types, prerolls or start angle
    // from the header; each pane keeps its own.
    public void LoadVideoAssets(ILoadableCollectionEx<NamedModel<VideoAssetType>> videoAssetTypes)
    {
    }

    public void LoadPrerolls(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls)
    {
    }

    public void LoadPrerollsPerPlayer(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls, int playerPos)
    {
    }

    public void SetCurrentAngleAndStartVideoBeforeInPoint(string angleName, TimeSpan selectedStartVideoBeforeInPoint)
    {
    }
}
