using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.ViewModel.Media;

/// <summary>
/// The controls of a video player beyond IMediaPlayer: seeking, rate, markers, frames, volume and
/// the stateful pauses; the host's video decorator forwards each of them to the player.
/// </summary>
public interface IVideoPlayerControlSet : IVideoPlayerControl, IStatefulPlayerControl
{
}

/// <summary>
/// The controls of a slide player beyond IMediaPlayer: seeking, rate, markers and the stateful
/// pauses; the host's slide decorator forwards each of them to the player.
/// </summary>
public interface ISlidePlayerControlSet : IMediaPlayerSeekControl, IMediaPlayerRateControl, IMediaPlayerMarkerControl,
    IStatefulPlayerControl
{
}

/// <summary>
/// A media player that plays video; the host wraps it in a HostedVideoPlayerDecorator.
/// </summary>
public interface IVideoPlayer : IMediaPlayer, IVideoPlayerControlSet
{
}

/// <summary>
/// A media player that shows slides; the host wraps it in a HostedSlidePlayerDecorator.
/// </summary>
public interface ISlidePlayer : IMediaPlayer, ISlidePlayerControlSet
{
}
