namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

/// <summary>
/// Specifies the action to preform during a <b>Live Capture</b> task.
/// </summary>
public enum CaptureAction
{
    /// <summary>
    /// Capture a file without opening it in editor.
    /// </summary>
    CaptureOnly,

    /// <summary>
    /// Capture a file and open it as a timeline replacement in the editor.
    /// </summary>
    CreateTimeline,

    /// <summary>
    /// Capture a file and open it in the editor in a custom edit for export.
    /// </summary>
    CreateCustomEdit,
}
