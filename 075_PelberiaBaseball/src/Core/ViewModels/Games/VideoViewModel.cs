/*
 * Opens the two video players, multi-angle and side-by-side, inside a private router. It fills
 * each player from navigation options or from direct calls, then navigates and records telemetry.
 * The view context holds a mode and a practice type. OnNavigateFrom sets it from the type of the
 * view that opened this one, and leaving to any other kind of view resets it. Playlist names, game
 * types and telemetry areas are read from it. IsShowBackPlayer records which player is current.
 * All paths end in GoToVideoPlayerView, which notifies both view models, navigates, invalidates
 * caches and tracks the opening.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Controls.Resources;
using Pelberia.Infrastructure.Telemetry;
using ReactiveUI;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games;

/// <summary>
/// Singleton ViewModel for managing video viewing including MultiAngleVideoViewModel and SideBySideVideoViewModel.
/// </summary>
public sealed class VideoViewModel : RoutableViewModelBase, IRootViewModel
{
    /// <summary>
    /// Supplies player view models cached per router, so a requested player may already hold loaded
    /// content.
    /// </summary>
    private readonly ICacheViewModelConfiguration _cacheConfiguration;
    private readonly IMultiGameStateProvider _multiGameStateProvider;
    private readonly IMultiPracticeStateProvider _multiPracticeStateProvider;
    private readonly IGameStateProvider _gameStateProvider;
    private readonly IPracticeGameStateProvider _practiceStateProvider;
    private readonly INavigationStateProvider _navigationStateProvider;
    private readonly ILocalizationService _localizationService;
    /// <summary>
    /// The router owned by this view model; its current view model is the active player.
    /// </summary>
    private readonly RoutingState _router = new();
    private bool _showPickoffs;
    /// <summary>
    /// True while the multi-angle player is current, false while side-by-side is current.
    /// </summary>
    private bool _isShowBackPlayer;

    /// <summary>
    /// The same instance is assigned to the multi-angle player, so later SetContext or Reset calls
    /// here change what that player sees.
    /// </summary>
    internal VideoViewContext ViewContext { get; set; } = new();

    /// <inheritdoc/>
    public RoutingState VideoPlayersRouter => _router;

    public VideoViewModel(ICacheViewModelConfiguration cacheConfiguration,
        IMultiGameStateProvider multiGameStateProvider,
        IMultiPracticeStateProvider multiPracticeStateProvider,
        IGameStateProvider gameStateProvider,
        IPracticeGameStateProvider practiceStateProvider,
        INavigationStateProvider navigationStateProvider,
        ILocalizationService localizationService)
    {
        ArgumentNullException.ThrowIfNull(cacheConfiguration);
        ArgumentNullException.ThrowIfNull(multiGameStateProvider);
        ArgumentNullException.ThrowIfNull(multiPracticeStateProvider);
        ArgumentNullException.ThrowIfNull(gameStateProvider);
        ArgumentNullException.ThrowIfNull(practiceStateProvider);
        ArgumentNullException.ThrowIfNull(navigationStateProvider);
        ArgumentNullException.ThrowIfNull(localizationService);

        _cacheConfiguration = cacheConfiguration;
        _multiGameStateProvider = multiGameStateProvider;
        _multiPracticeStateProvider = multiPracticeStateProvider;
        _gameStateProvider = gameStateProvider;
        _practiceStateProvider = practiceStateProvider;
        _navigationStateProvider = navigationStateProvider;
        _localizationService = localizationService;

        // Setting this before the commands are built means the multi-angle command starts disabled
        // and the side-by-side command starts enabled.
        IsShowBackPlayer = true;

        // Back player actions
        ShowMultiAnglePlaybackCommand = ReactiveCommand.Create(
            () => { },
            this.WhenAnyValue(vm => vm.IsShowBackPlayer).Select(s => !s)
        );

        // Can execute only while IsShowBackPlayer is true, the reverse of the command above, so
        // only the player that is not shown can be chosen.
        ShowSideBySidePlayCommand = ReactiveCommand.Create(
            () => { },
            this.WhenAnyValue(vm => vm.IsShowBackPlayer).Select(s => s)
        );

        // register for events
        _navigationStateProvider.ReturnBackFromVideoView.Listen(this, () =>
        {
            // A return from the video view is forwarded as a generic request to go back to the
            // previous view.
            _navigationStateProvider.ReturnToPreviousView.Send();
        }).DisposeWith(this);

        _navigationStateProvider.OpenSideBySidePlayView.Listen(this, OpenSideBySideVideoPlayerView).DisposeWith(this);

        // Skip(1) discards the observable's first value; only the values after it open the
        // multi-angle player.
        _navigationStateProvider.OpenMultiangleVideoView.AsObservable(this, true).Skip(1)
            .SubscribeAsync(OpenMultiAngleVideoPlayerViewAsync).DisposeWith(this);
    }

    /// <summary>
    /// The busy indicator is released by the using block even if a load throws. There are three
    /// cases: content already in the player is restarted, at-bat settings load a single-game
    /// at-bat, and anything else loads the asset playlist.
    /// </summary>
    internal async Task OpenMultiAngleVideoPlayerViewAsync(ShowVideoAssetsOptions showVideoAssetsOptions)
    {
        using (MakeBusy(Pelberia.Controls.Resources.Resources.PleaseWait))
        {
            IsShowBackPlayer = true;
            var multiAngleViewModel = _cacheConfiguration.GetViewModel<IMultiAngleVideoViewModel>(_router);

            if (showVideoAssetsOptions.IsAlreadyInitializedFromPlayer)
            {
                // When the player already holds this content it is restarted instead of reloaded;
                // the restart is awaited before navigating.
                await multiAngleViewModel.RestartPlayerAsync();
            }
            else
            {
                var videoCompareSettingsAtBatSingleGame = showVideoAssetsOptions.VideoCompareSettingsAtBatSingleGame;
                if (videoCompareSettingsAtBatSingleGame != null)
                {
                    await multiAngleViewModel.ShowVideoAtBatSingleGameAsync(
                            videoCompareSettingsAtBatSingleGame.VideoEvent,
                            videoCompareSettingsAtBatSingleGame.IsPlayerAtBats,
                            videoCompareSettingsAtBatSingleGame.ShowPickoffs,
                            true);
                }
                else
                {
                    // The game type and practice type come from ViewContext, so they reflect the
                    // view that opened the video view, not the options.
                    await multiAngleViewModel.ShowVideoPlaylist(
                        showVideoAssetsOptions.VideoAssetsList,
                        new ShowVideoOptions(
                            ViewContext.GetGameType(),
                            showVideoAssetsOptions.ShowPickoff,
                            ViewContext.PracticeType),
                        null,
                        showVideoAssetsOptions.VideoAssetSelected,
                        true,
                        showVideoAssetsOptions.IsAtBatVideoMode,
                        true,
                        showVideoAssetsOptions.OverlayParameters);
                }
            }

            // Navigation happens only after the awaited restart or load has finished.
            GoToVideoPlayerView(multiAngleViewModel);
        }
    }

    /// <summary>
    /// The synchronous side-by-side counterpart of the method above. It restarts a player that
    /// already holds the content, or fills it from at-bat settings or from a settings object built
    /// from the options.
    /// </summary>
    private void OpenSideBySideVideoPlayerView(ShowVideoAssetsOptions showVideoAssetsOptions)
    {
        IsShowBackPlayer = false;
        var sideBySideVideoViewModel = _cacheConfiguration.GetViewModel<SideBySideVideoViewModel>(_router);

        if (showVideoAssetsOptions.IsAlreadyInitializedFromSideBySide)
        {
            sideBySideVideoViewModel.RestartPlayer();
        }
        else
        {
            var playlistName = GetPlayListName();
            // The compare mode is read from the navigation state at the moment of opening, not
            // from the options.
            var videoCompareMode = _navigationStateProvider.VideoCompareModeState.GetCurrentOrDefault();

            var videoCompareSettingsAtBatSingleGame = showVideoAssetsOptions.VideoCompareSettingsAtBatSingleGame;
            if (videoCompareSettingsAtBatSingleGame != null)
            {
                // The caller's settings object is changed in place, so it keeps these values after
                // this call.
                videoCompareSettingsAtBatSingleGame.VideoCompareMode = videoCompareMode;
                videoCompareSettingsAtBatSingleGame.PlaylistName = playlistName;
                videoCompareSettingsAtBatSingleGame.IsInitializedFromPlayer = true;
                sideBySideVideoViewModel.VideoCompareAtBatSingleGame(videoCompareSettingsAtBatSingleGame);
            }
            else
            {
                var sideBySideSettings = new VideoCompareSideBySideSettings
                {
                    Assets = showVideoAssetsOptions.VideoAssetsList,
                    ShowVideoAssetsOptions = showVideoAssetsOptions,
                    LastSelectedVideo = showVideoAssetsOptions.VideoAssetSelected,
                    VideoCompareMode = videoCompareMode,
                    ShowPickoffs = showVideoAssetsOptions.ShowPickoff,
                    GameType = ViewContext.GetGameType(),
                    PracticeType = ViewContext.PracticeType,
                    IsAtBatVideoMode = showVideoAssetsOptions.IsAtBatVideoMode,
                    PlaylistName = playlistName,
                    IsInitializedFromPlayer = true
                };
                sideBySideVideoViewModel.VideoCompareSideBySide(sideBySideSettings);
            }
        }

        // SideBySide is broadcast on both the restart and the load paths, just before navigating.
        _multiGameStateProvider.CurrentVideoMode.Send(VideoMode.SideBySide);
        GoToVideoPlayerView(sideBySideVideoViewModel);
    }

    /// <summary>
    /// The name source depends on the mode. SingleGame and Practice use the current game's playlist
    /// name, MultiGame and Reports share the selected multi-game report name, and MultiPractice
    /// uses its own report. Unknown, or a missing game or report, gives an empty string.
    /// </summary>
    internal string GetPlayListName()
    {
        var playlistName = ViewContext.Mode switch
        {
            VideoViewContextMode.SingleGame => _gameStateProvider.Game.GetCurrentOrDefault()?.GetPlaylistName(_localizationService) ?? string.Empty,
            VideoViewContextMode.Practice => _practiceStateProvider.Game.GetCurrentOrDefault()?.GetPlaylistName(_localizationService) ?? string.Empty,
            VideoViewContextMode.MultiGame or VideoViewContextMode.Reports => _multiGameStateProvider.SelectedReport.GetCurrentOrDefault()?.Name ?? string.Empty,
            VideoViewContextMode.MultiPractice => _multiPracticeStateProvider.SelectedReport.GetCurrentOrDefault()?.Name ?? string.Empty,
            _ => string.Empty
        };

        return playlistName;
    }

    private void GoToVideoPlayerView(IRootViewModel nextViewModel)
    {
        // Null before the router has navigated anywhere; the explicit cast throws if the current
        // view model is not an IRootViewModel.
        var currentViewModel = (IRootViewModel?)_router.GetCurrentViewModel();

        if (nextViewModel is IMultiAngleVideoViewModel multiAngleVideoViewModel)
        {
            multiAngleVideoViewModel.ViewContext = this.ViewContext;
        }
        
        // On a first navigation there is no current view model, so the hooks are skipped.
        // Otherwise the current view is told about the next one before the next one hears about
        // the current one.
        if (currentViewModel != null && nextViewModel != null)
        {
            currentViewModel.OnNavigateTo(nextViewModel);
            nextViewModel.OnNavigateFrom(currentViewModel);
        }

        _router.Navigate.Execute(nextViewModel);
        // Both the outgoing and incoming view models are passed after navigation, then the opening
        // is tracked.
        _cacheConfiguration.InvalidateViewModelCaches(_router, currentViewModel, nextViewModel);
        TrackVideoPlayerOpened(nextViewModel);
    }

    /// <summary>
    /// Only the concrete player classes are matched, so any other IRootViewModel, including another
    /// IMultiAngleVideoViewModel implementation, records nothing. The side-by-side area is derived
    /// from ViewContext.Mode and stored in TelemetryViewContext before the player tracks it.
    /// </summary>
    private void TrackVideoPlayerOpened(IRootViewModel nextViewModel)
    {
        switch (nextViewModel)
        {
            case MultiAngleVideoViewModel multiAngleVideoViewModel:
                multiAngleVideoViewModel.TrackVideoPlayerDisplayed();
                break;
            case SideBySideVideoViewModel sideBySideVideoViewModel:
            {
                var videoPlayerViewArea = VideoTelemetryValues.MapCompareVideoPlayerViewArea(ViewContext.Mode);
                TelemetryViewContext.UpdateVideoPlayerViewArea(videoPlayerViewArea);
                sideBySideVideoViewModel.TrackVideoPlayerDisplayed(videoPlayerViewArea);
                break;
            }
        }
    }

    /// <inheritdoc/>
    public bool IsFullScreen => true;

    /// <inheritdoc/>
    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
        // Leaving for any view other than a VideoViewModel clears the mode, so an earlier scenario
        // cannot carry over to the next visit.
        if (nextViewModel is not VideoViewModel)
        {
            ViewContext.Reset();
        }
    }

    /// <inheritdoc/>
    public void OnNavigateFrom(IRootViewModel previousViewModel)
    {
        // Arms are tested in order and the first matching type wins; an unmatched previous view
        // gives Unknown, which later yields an empty playlist name.
        var mode = previousViewModel switch
        {
            IGameViewModel => VideoViewContextMode.SingleGame,
            IPracticeViewModel => VideoViewContextMode.Practice,
            IMultiGameViewModel => VideoViewContextMode.MultiGame,
            DataPanelViewModel => VideoViewContextMode.Reports,
            IMultiPracticeViewModel => VideoViewContextMode.MultiPractice,
            _ => VideoViewContextMode.Unknown
        };

        // The practice type is looked up only in Practice mode. If there is no current practice
        // game, or for any other mode, including MultiPractice, it falls back to BattingPractice.
        var practiceType = mode == VideoViewContextMode.Practice
            ? _practiceStateProvider.Game.GetCurrentOrDefault()?.PracticeType ?? PracticeSessionType.BattingPractice
            : PracticeSessionType.BattingPractice;

        ViewContext.SetContext(mode, practiceType);
    }

    public ICommand ShowMultiAnglePlaybackCommand { get; }

    public ICommand ShowSideBySidePlayCommand { get; }

    public bool IsShowBackPlayer
    {
        get => _isShowBackPlayer;
        // A change is raised only when the value differs, and that change re-evaluates the two
        // commands' can-execute state.
        set => this.RaiseAndSetIfChanged(ref _isShowBackPlayer, value);
    }

    /// <summary>
    /// A direct entry point where the caller supplies the player. ViewContext is assigned before
    /// loading so the load can use it, and GoToVideoPlayerView assigns it again.
    /// </summary>
    internal async Task ShowVideoPlaylist(IMultiAngleVideoViewModel videoViewModel,
        IEnumerable<VideoAsset> assets,
        IPitchEvent? selectedPitchEvent,
        ShowVideoOptions showVideoOptions)
    {
        IsShowBackPlayer = true;

        _showPickoffs = showVideoOptions.ShowPickoff;
        videoViewModel.ViewContext = ViewContext;
        await videoViewModel.ShowVideoPlaylist(assets, showVideoOptions, selectedPitchEvent);
        GoToVideoPlayerView(videoViewModel);
    }

    /// <summary>
    /// Like ShowVideoPlaylist, but loads one single-game at-bat into the caller's multi-angle
    /// player and then navigates.
    /// </summary>
    internal async Task ShowVideoAtBatSingleGameAsync(
        IMultiAngleVideoViewModel videoViewModel,
        IReadOnlyAtBatVideoEvent videoEvent,
        bool isPlayerAtBats,
        bool showPickOffs)
    {
        IsShowBackPlayer = true;

        _showPickoffs = showPickOffs;

        await videoViewModel.ShowVideoAtBatSingleGameAsync(
            videoEvent,
            isPlayerAtBats,
            showPickOffs);
        GoToVideoPlayerView(videoViewModel);
    }

    internal void VideoCompareSideBySide(
            SideBySideVideoViewModel sideBySideVideoViewModel,
            IEnumerable<VideoAsset> assets,
            IPitchEvent? selectedPitchEvent,
            VideoCompareMode videoCompareMode,
            ShowVideoOptions showVideoOptions,
            string playlistName,
            bool isPickoffOrBaserunnersReport)
    {
        // Unlike the navigation-event path, game type and practice type come from the supplied
        // options rather than ViewContext, and IsInitializedFromPlayer is left unset.
        var showPickOffs = showVideoOptions.ShowPickoff;
        IsShowBackPlayer = false;
        _showPickoffs = showPickOffs;

        var sideBySideSettings = new VideoCompareSideBySideSettings()
        {
            Assets = assets,
            ShowVideoAssetsOptions = default,
            // this is (or can be) set when displaying from the data panel and the user has
            // selected the item to be displayed, so we'll pass it through
            PreferredSelection = selectedPitchEvent,
            VideoCompareMode = videoCompareMode,
            ShowPickoffs = showPickOffs,
            GameType = showVideoOptions.GameType,
            PracticeType = showVideoOptions.PracticeType,
            PlaylistName = playlistName,
            IsPickoffOrBaserunnersReport = isPickoffOrBaserunnersReport
        };

        sideBySideVideoViewModel.VideoCompareSideBySide(sideBySideSettings);

        _multiGameStateProvider.CurrentVideoMode.Send(VideoMode.SideBySide);
        GoToVideoPlayerView(sideBySideVideoViewModel);
    }

    /// <summary>
    /// Here SideBySide is broadcast before the player is loaded, whereas the other side-by-side
    /// paths send it after loading. ShowPickoffs is copied from the field that was just assigned.
    /// </summary>
    internal void VideoCompareAtBatSingleGame(SideBySideVideoViewModel videoViewModel,
        IReadOnlyAtBatVideoEvent videoEvent,
        VideoCompareMode videoCompareMode,
        bool isPlayerAtBats,
        bool showPickOffs,
        string playlistName)
    {
        IsShowBackPlayer = false;

        _showPickoffs = showPickOffs;

        _multiGameStateProvider.CurrentVideoMode.Send(VideoMode.SideBySide);

        var videoCompareSettingsAtBatSingleGame = new VideoCompareSettingsAtBatSingleGame
        {
            VideoEvent = videoEvent,
            VideoCompareMode = videoCompareMode,
            IsPlayerAtBats = isPlayerAtBats,
            ShowPickoffs = _showPickoffs,
            PlaylistName = playlistName
        };

        videoViewModel.VideoCompareAtBatSingleGame(videoCompareSettingsAtBatSingleGame);

        GoToVideoPlayerView(videoViewModel);
    }
}
