namespace Pelberia.Editor.Services;

public enum AppViewMode
{
    Default,
    FullScreen,
    TheaterWindowed,
    TheaterFullScreen
}
