/*
 * Identifies an overlay editing tool, either a shape kind or a property setting.
 */
namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

public enum OverlayTool
{
    Text,
    Square,
    Circle,
    Line,
    Arrow,
    FreeDraw,
    Image,
    Color,
    Position,
    Duration,
}
