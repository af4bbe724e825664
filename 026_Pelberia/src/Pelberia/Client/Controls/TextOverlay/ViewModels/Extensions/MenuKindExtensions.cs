/*
 * Maps each menu kind to the label text shown for it; any value not listed falls back to its enum
 * identifier.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

public static class MenuKindExtensions
{
    /// <summary>
    /// Text and TextProperties both yield "Text", so the label alone cannot tell them apart.
    /// </summary>
    public static string GetName(this MenuKind kind) => kind switch
    {
        MenuKind.Text => "Text",
        MenuKind.Rectangle => "Rectangle",
        MenuKind.Circle => "Circle",
        MenuKind.Line => "Line",
        MenuKind.Arrow => "Arrow",
        MenuKind.FreeHand => "Free Hand",
        MenuKind.Image => "Image",
        MenuKind.TextProperties => "Text",
        MenuKind.Outline => "Outline",
        MenuKind.Colors => "Colors",
        MenuKind.Layout => "Layout",
        MenuKind.Timing => "Timing",
        MenuKind.ShapeSelection => "Shape section",
        _ => kind.ToString(),
    };
}
