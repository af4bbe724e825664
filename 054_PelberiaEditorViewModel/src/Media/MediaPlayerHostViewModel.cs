/*
 * Keeps a registry of media players keyed by id, hands each newly enlisted player to the playback
 * service in decorated form, and tracks which player is active. The decorators call back into
 * ActivatePlayer and DeactivatePlayer when they load or close content, and the host raises
 * PlayerActivated or PlayerDeactivated accordingly. Width and Height follow the active player and
 * are re-announced whenever that player's actual size changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Media;

namespace Pelberia.Editor.ViewModel.Media;

public class MediaPlayerHostViewModel : ReactiveObject
{
    private readonly IMediaPlaybackService _playbackService;

    private IMediaPlayer? _activePlayer;
    private readonly Dictionary<Guid, IMediaPlayer> _players = new Dictionary<Guid, IMediaPlayer>();

    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// This is NaN when nothing is active or when the active player does not implement
    /// IMediaPlayerContentSize.
    /// </summary>
    public double Width => _activePlayer is IMediaPlayerContentSize size ? size.Width : double.NaN;

    public double Height => _activePlayer is IMediaPlayerContentSize size ? size.Height : double.NaN;

    public VideoPlayerStatusTextViewModel VideoPlayerStatusText { get; }

    public event Action<Guid>? PlayerActivated;
    public event Action<Guid>? PlayerDeactivated;

    public MediaPlayerHostViewModel(
        IMediaPlaybackService playbackService,
        VideoPlayerStatusTextViewModel videoPlayerStatusTextViewModel)
    {
        _playbackService = playbackService;
        VideoPlayerStatusText = videoPlayerStatusTextViewModel;
    }

    public void EnlistPlayers(IEnumerable<IMediaPlayer>? players)
    {
        if(players is null)
            return;

        players.ToList().ForEach(p =>
        {
            // Duplicate ids are skipped, so enlisting the same player twice registers it with the
            // playback service only once, and the first instance with a given id is kept.
            if(!_players.ContainsKey(p.Id))
            {
                _players.Add(p.Id, p);

                // The dictionary keeps the undecorated player while the service receives the
                // decorator, so activation and closing here operate on the inner player.
                _playbackService.RegisterPlayer(DecoratePlayer(p));
            }
        });
    }

    public async Task Close()
    {
        if(_activePlayer is not null)
        {
            _activePlayer.ActualSizeChanged -= OnActualSizeChanged;
            // This closes the stored inner player directly, so no decorator's Close runs and no
            // PlayerDeactivated event is raised.
            await _activePlayer.Close();
            _activePlayer = null;
        }
    }

    public void ActivatePlayer(Guid playerId)
    {
        if(!_players.ContainsKey(playerId))
            return;

        _activePlayer = _players[playerId];

        // PlayerDeactivated is raised for every other enlisted player, including ones that were
        // never active, before PlayerActivated fires. For example, with three players, activating
        // one raises two deactivations and then one activation.
        var deactivatedPlayers = _players.Where(p => p.Key != playerId);
        foreach(var player in deactivatedPlayers)
        {
            PlayerDeactivated?.Invoke(player.Key);
            player.Value.ActualSizeChanged -= OnActualSizeChanged;
        }

        PlayerActivated?.Invoke(playerId);

        // Removing first keeps this from double-subscribing when the same player is
        // activated again.
        _activePlayer.ActualSizeChanged -= OnActualSizeChanged;
        _activePlayer.ActualSizeChanged += OnActualSizeChanged;

        // Width and Height changes are raised at once so bindings pick up the newly active
        // player's size without waiting for its next size event.
        OnActualSizeChanged();
    }

    public void DeactivatePlayer(Guid playerId)
    {
        if(_activePlayer is null)
            return;
        
        if(_activePlayer.Id != playerId || _activePlayer is null)
            return;

        _activePlayer.ActualSizeChanged -= OnActualSizeChanged;
        _activePlayer.Close();
        _activePlayer = null;

        PlayerDeactivated?.Invoke(playerId);
    }

    private IMediaPlayer? DecoratePlayer(IMediaPlayer player)
    {
        // The video check comes first, so a player implementing both interfaces gets the video
        // decorator; any other player is registered unwrapped.
        if(player is IVideoPlayer)
            return new HostedVideoPlayerDecorator(this, player);

        if(player is ISlidePlayer)
            return new HostedSlidePlayerDecorator(this, player);

        return player;
    }

    private void OnActualSizeChanged()
    {
        this.RaisePropertyChanged(nameof(Width));
        this.RaisePropertyChanged(nameof(Height));
    }
}
