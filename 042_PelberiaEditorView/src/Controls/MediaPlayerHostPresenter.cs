/*
 * Grid that collects its media player view children and lets a host view model show and hide them
 * by player id. Once the grid is initialised, each child implementing IMediaPlayerView is
 * registered under its player's id. All registered players are then enlisted with the view model.
 * After that, the view model's activation and deactivation events show or hide the matching view.
 * In design mode none of this is set up.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using System.Linq;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.ViewModel.Media;

namespace Pelberia.Editor.View.Controls
{
	public class MediaPlayerHostPresenter : Grid
	{
		public static readonly StyledProperty<Guid> HostIdProperty = AvaloniaProperty.Register<MediaPlayerHostPresenter, Guid>(nameof(HostId));
		public Guid HostId
		{
			get => base.GetValue(HostIdProperty);
			set => base.SetValue(HostIdProperty, value);
		}

		private readonly MediaPlayerHostViewModel ViewModel;
		private readonly Dictionary<Guid, IMediaPlayerView> _players = new Dictionary<Guid, IMediaPlayerView>();

		public MediaPlayerHostPresenter()
		{
			if (Design.IsDesignMode)
			{
				return;
			}

			var playbackService = DependencyResolver.Get<IMediaPlaybackService>();
			var videoPlayerStatusTextViewModel = DependencyResolver.Get<VideoPlayerStatusTextViewModel>();
			// The view model is also the data context, so bindings in this grid's children resolve
			// against it.
			DataContext = this.ViewModel = new MediaPlayerHostViewModel(playbackService, videoPlayerStatusTextViewModel);

			this.ViewModel.PlayerActivated += (id) => GetPlayerView(id).Show();
			this.ViewModel.PlayerDeactivated += (id) => GetPlayerView(id).Hide();

			// Copies the view model's id into HostId, which makes it available to bindings and
			// styles.
			HostId = this.ViewModel.Id;

			// Deferred until Initialized, because the child player views must exist before they
			// can be collected.
			this.Initialized += (s, args) =>
			{
				LoadPlayers();
				this.ViewModel.EnlistPlayers(_players.Values.Select(p => p.MediaPlayer));
			};
		}

		private void LoadPlayers()
		{
			// Only direct children are scanned. Views nested deeper in the tree aren't registered.
			foreach (var player in Children.OfType<IMediaPlayerView>())
			{
				var mediaPlayer = player.MediaPlayer;
				// When two children share a player id, the first one found is kept and the later
				// one is ignored.
				if (!_players.ContainsKey(mediaPlayer.Id))
				{
					_players.Add(mediaPlayer.Id, player);
				}
			}
		}

		private IMediaPlayerView GetPlayerView(Guid playerId)
		{
			// Yields null when no view was registered under the given id.
			_players.TryGetValue(playerId, out var result);
			return result;
		}
	}
}
