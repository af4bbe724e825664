/*
 * Maps each shape kind to the menu kind used to edit it, pairing members with matching names; any
 * shape kind not listed gets null, so callers must handle shapes with no menu.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

public static class ShapeTypeExtensions
{
    public static MenuKind? GetMenuKind(this ShapeType shapeType)
    {
        // The discard arm also catches numeric values outside the declared enum members, returning
        // null instead of throwing.
        return shapeType switch
        {
            ShapeType.EditableTextBox => MenuKind.Text,
            ShapeType.OutlinedRectangle => MenuKind.Rectangle,
            ShapeType.Circle => MenuKind.Circle,
            ShapeType.Line => MenuKind.Line,
            ShapeType.Arrow => MenuKind.Arrow,
            ShapeType.FreeHand => MenuKind.FreeHand,
            ShapeType.FreeHandLive => MenuKind.FreeHandLive,
            ShapeType.Image => MenuKind.Image,
            ShapeType.Sticker => MenuKind.Sticker,
            ShapeType.Spotlight => MenuKind.Spotlight,
            ShapeType.Angle => MenuKind.Angle,
            ShapeType.Region => MenuKind.Region,
            _ => null
        };
    }
}
