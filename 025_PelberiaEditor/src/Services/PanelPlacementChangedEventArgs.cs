using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services;

/// <summary>
/// Handles event data for player panel events
/// </summary>
public class PanelPlacementChangedEventArgs : PanelEventArgs
{
    /// <summary>
    /// The placement of the panel
    /// </summary>
    public PanelPlacement Placement { get; private set; }

    /// <summary>
    /// Placement is passed separately because the descriptor may be None when a panel is cleared,
    /// and None carries no useful placement.
    /// </summary>
    public PanelPlacementChangedEventArgs(PanelDescriptor panelDescriptor, PanelPlacement placement)
        : base(panelDescriptor)
    {
        Placement = placement;
    }
}
