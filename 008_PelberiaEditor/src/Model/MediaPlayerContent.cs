/*
 * Wraps playable content together with the settings a player needs: playlist, target panel,
 * autoplay and seek behaviour. It converts to an IPlaybackContent-typed wrapper so callers can
 * treat every content type the same way.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using LanvaLix.Sport;

namespace Pelberia.Editor.Model
{
	public class MediaPlayerContent<TContent> : IMediaPlayerContent where TContent : IPlaybackContent
	{
		public TContent Content { get; set; }

		IPlaybackContent IMediaPlayerContent.Content => Content;

		public PlaylistType PlaylistType { get; set; }

		public PanelDescriptor PanelHost { get; set; }

		public bool? AutoPlay { get; set; }

		/// <summary>
		/// By default playback seeks to the start and asks to play.
		/// </summary>
		public SeekMode SeekMode { get; set; } = new SeekToStart(true);

        public bool CanSeekOutbound { get; set; } = false;

        public bool StartWithLivePreview { get; set; }

		/// <summary>
		/// Builds a new wrapper with the same content and settings, typed to the interface.
		/// </summary>
		public static implicit operator MediaPlayerContent<IPlaybackContent>(MediaPlayerContent<TContent> content)
		{
			return new MediaPlayerContent<IPlaybackContent>()
			{
				Content = content.Content,
				SeekMode = content.SeekMode,
				CanSeekOutbound = content.CanSeekOutbound,
				PlaylistType = content.PlaylistType,
				PanelHost = content.PanelHost,
				StartWithLivePreview = content.StartWithLivePreview
			};
		}
	}
}
