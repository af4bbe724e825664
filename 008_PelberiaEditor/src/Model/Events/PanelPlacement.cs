namespace Pelberia.Editor.Model.Events;

/// <summary>
/// None means no placement, and Undocked means outside the docked layout.
/// </summary>
public enum PanelPlacement
{
    None,
    TopLeftBottom,
    TopRight,
    BottomLeft,
    BottomRight,
    Undocked
}
