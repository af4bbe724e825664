using Avalonia.Controls;

namespace Pelberia.Editor.View.Services;

/// <summary>
/// Puts the application's menus into the platform's native menu bar (the macOS layer has one).
/// </summary>
public interface INativeMenuHandler
{
    void SetAppMenu(NativeMenu appMenu);

    void SetMenu(NativeMenu menu);
}
