using Avalonia.Controls;
using Pelberia.Baseball.Video;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// A multi-angle player with its Avalonia surface: the host that the native video presenter
/// shows, the full-screen adorner, and the one-time set-up of both.
/// </summary>
public interface IUIMultiAngleVideoPlayerFacade : IMultiAngleVideoPlayer
{
    Decorator VideoHost { get; }

    Border Adorner { get; }

    void InitUIControls();
}

/// <summary>
/// A single player with its Avalonia surface: the host of the video and the full-screen adorner.
/// </summary>
public interface IUIVideoPlayerFacade : IVideoPlayer
{
    Control VideoHost { get; }

    Border Adorner { get; }
}
