namespace Pelberia.Editor.Services;

public enum AppViewMode
{
    Default,
    FullScreen,
    TheaterWindowed,
    TheaterFullScreen,
    FullScreenWithSourceEditControls,
    TheaterWide,
    // the names the view models use for the modes above
    Standard = Default,
    Theater = TheaterWindowed,
    FullScreenTheater = TheaterFullScreen
}
