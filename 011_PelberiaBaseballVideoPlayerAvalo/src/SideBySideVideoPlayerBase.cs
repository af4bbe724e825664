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

    // The two panes' headers list the asset types and each pane's own prerolls by name (their
    // Preroll and Video Asset Type lists, shown in side-by-side mode).
    public void LoadVideoAssets(ILoadableCollectionEx<NamedModel<VideoAssetType>> videoAssetTypes)
    {
        State.PlayerStates?.DoNow(s => s.UpdateVideoAssetTypes(videoAssetTypes.Select(t => t.Name).ToArray(), videoAssetTypes.Selected?.Name));
    }

    public void LoadPrerolls(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls)
    {
    }

    public void LoadPrerollsPerPlayer(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls, int playerPos)
    {
        State.PlayerStates?.ElementAtOrDefault(playerPos)?.UpdatePrerolls(prerolls.Select(p => p.Name).ToArray(), prerolls.Selected?.Name);
    }

    public void SetCurrentAngleAndStartVideoBeforeInPoint(string angleName, TimeSpan selectedStartVideoBeforeInPoint)
    {
    }
}
