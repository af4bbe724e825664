namespace Pelberia.Editor.View.Controls;

/// <summary>
///     Indicates that this pane has activation events
/// </summary>
public interface IDockPaneSupportsActivation
{
    /// <summary>
    /// Called when the docked pane becomes the active one.
    /// </summary>
    void Activate();
}
