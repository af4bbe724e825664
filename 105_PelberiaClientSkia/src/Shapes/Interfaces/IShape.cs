using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;
using System.Collections.Generic;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

using static Pelberia.Client.Skia.Primitives.ShapePartHit;

/// <summary>
/// Internal model for general shapes present on design board canvas.
/// </summary>
public interface IShape : IWithShapeConfiguration, System.ComponentModel.INotifyPropertyChanged
{
    SKPoint Location { get; set; }
    SKSize Size { get; set; }
    /// <summary>
    /// IsBeingCreated is true while the user is still drawing the shape. Created is then called
    /// once drawing is done.
    /// </summary>
    bool IsBeingCreated { get; set; }
    bool ShouldSelectAfterCreate { get; }

    System.Guid Id { get; }

    /// <summary>
    /// Flag freezing shape if DesignBoardID is set in parent
    /// </summary>
    bool IsEnabled { get; set; }

    /// <summary>
    /// Temporary flag used freezing shape if required
    /// </summary>
    bool IsVisible { get; set; }

    /// <summary>
    /// Temporary flag used for library preview shapes
    /// </summary>
    bool IsReadOnly { get; set; }

    /// <summary>
    /// Bounds is read-only, so callers change it through SetBounds.
    /// </summary>
    SKRect Bounds { get; }

    bool IsSelectable { get; }
    bool IsSelected { get; set; }
    bool IsAlignableToGrid { get; }
    bool IsCopyEnabled { get; }
    bool IsDeleteEnabled { get; }
    bool IsDefault { get; }
    /// <summary>
    /// When ShouldNormalize is true, Normalize is expected to be called.
    /// </summary>
    bool ShouldNormalize { get; }
    SKSize MinSize { get; }

    /// <summary>
    /// A hit reports through partHit which part was hit, such as the body or a handle.
    /// </summary>
    bool HitTest(SKPoint location, out ShapePartHit partHit);
    /// <summary>
    /// The mouse handlers return true when the shape handled the event.
    /// </summary>
    bool OnMousePressedDown(MouseEventData eventData);
    bool OnMouseReleased(MouseEventData eventData);
    bool OnMousePressedDoubleClick(MouseEventData eventData);
    bool OnMouseMoved(MouseEventData eventData);
    void OnMouseLeft(MouseEventData eventData);
    void Draw(SKCanvas canvas, SKImageInfo info, bool isEditing);
    void Normalize();
    void SetBounds(SKRect bounds);
    /// <summary>
    /// The bounding box and the snapping box are kept apart so that snapping can use different
    /// edges from selection.
    /// </summary>
    SKRect GetBoundingBox();
    SKRect GetSnappingBox();
    IEnumerable<SKPoint> GetSelectablePoints();
    IEnumerable<SKPoint> GetSnappingPoints();
    /// <summary>
    /// Returns cursor for current mouse part and ShapePartHit Not set otherwise
    /// </summary>
    /// <param name="partHit"></param>
    /// <returns>Cursor for current mouse position or ShapePartHit.Not</returns>
    SkiaCursorType? GetCursor(ShapePartHit partHit);

    /// <summary>
    /// When this is true, a shape with a transparent fill is drawn with an outline so that it stays
    /// visible.
    /// </summary>
    bool ShowOutlineSubstituteWhenTransparent { get; set; }

    void Created();

    /// <summary>
    /// InvalidateVisual is the request to redraw, and OnInvalidateVisual raises it.
    /// </summary>
    event System.Action InvalidateVisual;
    void OnInvalidateVisual();
}
