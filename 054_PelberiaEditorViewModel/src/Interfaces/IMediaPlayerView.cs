/*
 * A view that can be shown or hidden and may expose a media player.
 */
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IMediaPlayerView
	{
		IMediaPlayer? MediaPlayer { get; }

		void Show();

		void Hide();
	}
}
