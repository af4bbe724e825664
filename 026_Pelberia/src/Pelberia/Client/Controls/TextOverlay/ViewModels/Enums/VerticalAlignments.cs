/*
 * Vertical alignment options; the shape configuration interface's default getter returns None.
 */
namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

public enum VerticalAlignments
{
    None,
    Top,
    Bottom,
    Center,
}
