namespace Pelberia.Editor.ViewModel.Interfaces.Dialog;

/// <summary>
/// Interface exposing all windows which can be displayed in the native menu of platforms like
/// macos and which should have a native menu with their own title.
/// </summary>
public interface INativeMenuWindow
{
    /// <summary>
    /// The window title shown in the native menu.
    /// </summary>
    string TitleInNativeMenu { get; }
    /// <summary>
    /// Whether this window should be shown in the taskbar.
    /// </summary>
    bool ShowInTaskbar { get; }
    /// <summary>
    /// Brings this window to the front and tries to focus it.
    /// </summary>
    void BringWindowToFront();
}

/// <summary>
/// Interface describing system-wide functionality including accessing the native menu windows.
/// </summary>
public interface IWindowsService
{
    /// <summary>
    /// Returns all native-menu windows which should be shown in the native context menu when pressing the taskbar icon and should have a native menu on platforms which support this.
    /// </summary>
    IEnumerable<INativeMenuWindow> GetNativeMenuWindows();

    /// <summary>
    /// Brings the passed window to the front of all windows and tries to focus it.
    /// </summary>
    void BringWindowToFront(INativeMenuWindow window);
}
