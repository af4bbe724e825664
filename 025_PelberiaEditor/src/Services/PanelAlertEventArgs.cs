using Pelberia.Editor.Model.Events;
using System;

namespace Pelberia.Editor.Services;

/// <summary>
/// Handles event data for panel alert requests
/// </summary>
public class PanelAlertEventArgs : EventArgs
{
    /// <summary>
    /// The Id of the edit the alert concerns
    /// </summary>
    public string EditId { get; }

    /// <summary>
    /// The panel placement of the media panel the alert concerns
    /// </summary>
    public PanelPlacement Placement { get; }

    /// <summary>
    /// The mode to use to notify the user of alert messages
    /// </summary>
    public AlertMode Mode { get; }

    /// <summary>
    /// Ctor, sets the EditId, Placement and Mode properties
    /// </summary>
    /// <param name="editId">The id of the edit the alert concerns</param>
    /// <param name="placement">The panel placement of the player the alert concerns</param>
    /// <param name="mode">The mode used to notify the user</param>
    public PanelAlertEventArgs(string editId, PanelPlacement placement,
        AlertMode mode = AlertMode.Flash)
    {
        // No validation: EditId may be null or empty and is passed through to handlers as given.
        EditId = editId;
        Placement = placement;
        Mode = mode;
    }
}
