/*
 * Draws a rectangle-bounded shape's fill, outlines and selection handles, hit-tests them, and
 * applies move and resize deltas to Bounds. Draw takes its fill paint from RenderCache under the
 * key nameof(GetFillPaint). The constructor subscribes to changes in fill, fill style, bounds,
 * drag state and EnforceDisabled, and each change drops that entry so the next Draw rebuilds it.
 * Subclasses supply DrawContent, DrawOutline and Selectors. The base picks which outline to draw
 * from editing mode, selection, transparency and DragState, and hands resizing to a
 * ResizeOperation only for edge and corner parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes;

public abstract class ShapeWithBounds<TConfiguration> : ShapeBase<TConfiguration>, IDraggableShape
    where TConfiguration : class, IRectangleBaseConfiguration
{
    /// <summary>
    /// Backing field for DragState; setting it through RaiseAndSetIfChanged fires the WhenAnyValue
    /// subscription in the constructor, which invalidates the cached fill.
    /// </summary>
    private DragDropState _dragState;
    private const int SelectedBorderWidth = 1;
    private const int TransparentHighlightBorderWidth = 1;
    private const int SwappingSourceBorderWidth = 1;
    private const int SwappingTargetBorderWidth = 3;
    private static readonly SKColor SwappingTargetColor = SKColors.Yellow;
    /// <summary>
    /// Half the side of the square hit area around each selector: 8 gives a 16x16 box, larger than
    /// the radius-4 circle DrawSelector paints.
    /// </summary>
    private const float SelectorsRadius = 8f;
    private const float SelectorsHitTestSize = 16f;
    private const int TransparentBorderWidth = 1;
    private static readonly SKColor TransparentBorderColor = new SKColor(127, 127, 127, 255);
    protected readonly SKColor SelectorColorBorder = SKColors.Gray;
    protected readonly SKColor SelectorColorFill = SKColors.White;
    private readonly SKColor SelectorControlPointColorBorder = new SKColor(0xFFCC5555);
    private readonly SKColor SelectorControlPointColorFill = new SKColor(0xFFFF5555);
    /// <summary>
    /// The hatch tile is 50x50 pixels and is scaled by 0.1 in GetHatchedPaint, so one repeat spans
    /// 5 units on the canvas.
    /// </summary>
    private const int HatchSpacing = 50;
    private const float HatchStrokeWidth = 50f;

    /// <summary>
    /// Holds the fill paint built by GetFillPaint, reused across draws until one of the
    /// constructor's subscriptions invalidates it.
    /// </summary>
    protected readonly RenderCache RenderCache = new();

    public abstract IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors { get; }
    public abstract void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing);
    /// <summary>
    /// Multiplies the fill alpha in GetFillColorByDragState; 1.0 leaves the configured alpha
    /// unchanged.
    /// </summary>
    protected virtual double CurrentStateFillOpacity => 1.0;

    public DragDropState DragState
    {
        get => _dragState;
        set => this.RaiseAndSetIfChanged(ref _dragState, value);
    }

    public bool IsMovedByUser
    {
        get => Configuration.IsMovedByUser;
        set => Configuration.IsMovedByUser = value;
    }

    public bool IsResizedByUser
    {
        get => Configuration.IsResizedByUser;
        set => Configuration.IsResizedByUser = value;
    }

    public virtual Shadow? FillShadow => null;

    public virtual Shadow? BorderShadow => null;

    /// <summary>
    /// Each null-conditional subscription is skipped when the configuration lacks that capability,
    /// so such a shape never invalidates on that property.
    /// </summary>
    protected ShapeWithBounds(TConfiguration config, Guid id)
        : base(config, id)
    {
        this.ShapeConfigurationWithFill()?.WhenAnyValue(x => x.Fill)
            .Subscribe(_ => RenderCache.InvalidateItem(nameof(GetFillPaint)));
        this.ShapeConfigurationWithFillStyle()?.WhenAnyValue(x => x.FillStyle)
            .Subscribe(_ => RenderCache.InvalidateItem(nameof(GetFillPaint)));
        this.WhenAnyValue(x => x.Bounds, x => x.DragState)
            .Subscribe(_ => RenderCache.InvalidateItem(nameof(GetFillPaint)));
        this.ActionableShapeConfiguration()?.WhenAnyValue(x=>x.EnforceDisabled)
            .Subscribe(_ => RenderCache.InvalidateItem(nameof(GetFillPaint)));
    }

    /// <summary>
    /// Unselected shapes report only the content hit. For a selected shape, a subclass part other
    /// than Inside wins outright; otherwise selectors are tested and a hit handle replaces Inside
    /// or None. Example: a point a few pixels outside the bounds but within 8 of a corner handle
    /// gives None from content, then the corner part.
    /// </summary>
    public override bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        partHit = ContentHitTest(location);
        if (!IsSelected) return partHit != ShapePartHit.None;
        if (partHit != ShapePartHit.None && partHit != ShapePartHit.Inside) return partHit != ShapePartHit.None;

        var hitSelector = Selectors.FirstOrDefault(x => SelectorHitTest(x.Item1, x.Item2, location));
        if (hitSelector != null)
        {
            partHit = hitSelector.Item2;
        }

        return partHit != ShapePartHit.None;
    }

    /// <summary>
    /// Default content test is plain containment in Bounds.
    /// </summary>
    protected virtual ShapePartHit ContentHitTest(SKPoint location)
    {
        if (!Bounds.Contains(location))
        {
            return ShapePartHit.None;
        }

        return ShapePartHit.Inside;
    }

    protected virtual bool IsMouseInsideInteractive(SKPoint location)
    {
        return false;
    }

    /// <summary>
    /// The base lookup matches by part alone and returns the first selector with that part, or null
    /// when none has it.
    /// </summary>
    public virtual SKPoint? FindSelectorPoint(ShapePartHit hitPart, SKPoint location, double distanceTolerance = 10)
    {
        return Selectors.FirstOrDefault(x => x.Item2 == hitPart)?.Item1;
    }

    /// <summary>
    /// Alpha is scaled first, e.g. opacity 0.5 on alpha 200 gives 100. An operation target
    /// brightens each channel by 20% capped at 255: 200 becomes 240, 220 becomes 255 instead of
    /// 264. Hovered darkens by 40, floored at 0: 100 becomes 60, 30 becomes 0. Moving forces alpha
    /// to 128 whatever the opacity.
    /// </summary>
    protected virtual SKColor GetFillColorByDragState(SKColor sourceColor, double? customOpacity = null)
    {
        var red = sourceColor.Red;
        var blue = sourceColor.Blue;
        var green = sourceColor.Green;
        var alpha = customOpacity.HasValue
            ? (byte)(customOpacity.Value * sourceColor.Alpha)
            : sourceColor.Alpha;
        switch (DragState)
        {
            case DragDropState.HoveredAsOperationTarget:
                // The arithmetic is done in double and clamped before the byte cast, so it cannot
                // wrap past 255.
                red = (byte)Math.Min(255, red + (0.2 * red));
                blue = (byte)Math.Min(255, blue + (0.2 * blue));
                green = (byte)Math.Min(255, green + (0.2 * green));
                break;
            case DragDropState.Hovered:
                red = (red < 40) ? (byte)0 : (byte)(red - 40);
                blue = (blue < 40) ? (byte)0 : (byte)(blue - 40);
                green = (green < 40) ? (byte)0 : (byte)(green - 40);
                break;
            case DragDropState.Moving:
                alpha = 128;
                break;
        }

        return new SKColor(red, green, blue, alpha);
    }

    /// <summary>
    /// The cached paint is reused, so the shadow filter is reassigned on every draw; shadow changes
    /// are not among the cache's invalidation triggers.
    /// </summary>
    public override void Draw(SKCanvas canvas, SKImageInfo info, bool isEditing)
    {
        var fillPaint = RenderCache.GetOrCreateItem(nameof(GetFillPaint), GetFillPaint);
        fillPaint.ImageFilter = FillShadow?.CreateShadowFilter();
        DrawContent(canvas, fillPaint, isEditing);

        // When editing, a selected shape, or a transparent one that is hovered or being created,
        // gets the highlight; other transparent shapes get the dashed substitute. Selectors are
        // drawn last, over the outline.
        if (isEditing)
        {
            if (IsSelected
                || (IsBackgroundTransparent
                    && (DragState is DragDropState.Hovered
                        || IsBeingCreated)))
            {
                DrawHighlightOutline(canvas);
            }
            else if (IsBackgroundTransparent
                     && ShowOutlineSubstituteWhenTransparent)
            {
                DrawTransparentBackgroundSubstituteOutline(canvas);
            }

            if (IsSelected)
            {
                DrawSelectors(canvas);
            }
        }
        else
        {
            // Outside editing, the three drag states get the drag outline and all other states
            // fall back to the substitute outline for transparent shapes.
            switch (DragState)
            {
                case DragDropState.Hovered
                    or DragDropState.Moving
                    or DragDropState.HoveredAsOperationTarget:
                    DrawDragOutline(canvas);
                    break;
                default:
                {
                    if (IsBackgroundTransparent
                        && ShowOutlineSubstituteWhenTransparent)
                    {
                        DrawTransparentBackgroundSubstituteOutline(canvas);
                    }

                    break;
                }
            }
        }
    }
        
    /// <summary>
    /// Cache factory; a configuration without a fill style, or an unknown style, gets the solid
    /// paint.
    /// </summary>
    protected SKPaint GetFillPaint()
    {
        var fillStyle = this.ShapeConfigurationWithFillStyle()?.FillStyle;
        if (fillStyle is null)
        {
            return GetSolidPaint();
        }
            
        return fillStyle.Value switch
        {
            FillStyle.Solid => GetSolidPaint(),
            FillStyle.Hatched => GetHatchedPaint(HatchSpacing, HatchStrokeWidth, false),
            FillStyle.CrossHatched => GetHatchedPaint(HatchSpacing, HatchStrokeWidth, true),
            _=> GetSolidPaint()
        };
    }

    private SKPaint GetSolidPaint()
    {
        return new SKPaint
        {
            Color = GetFillColorByDragState(this.ShapeConfigurationWithFill()?.Fill ?? SKColors.Transparent, CurrentStateFillOpacity),
            IsAntialias = true
        };
    }
        
    /// <summary>
    /// Paints one tile with a line at x=0 (plus one at y=0 for cross hatch) and repeats it scaled
    /// by 0.1 and rotated 45 degrees. It then modulates the result with a radial gradient: radius 1
    /// scaled by half the width and height around the centre, so the gradient becomes an ellipse
    /// filling the bounds. The hatch fades from alpha 204 at the centre to 48 at the edge.
    /// </summary>
    private SKPaint GetHatchedPaint(int spacing, float strokeWidth, bool isCrossHatch)
    {
        using var pattern = new SKBitmap(spacing, spacing);
        using var patternCanvas = new SKCanvas(pattern);
        // Clearing to transparent keeps the unpainted part of the tile see-through once it is
        // tiled.
        patternCanvas.Clear(SKColors.Transparent);
            
        using var patternPaint = new SKPaint();
        patternPaint.Color = GetFillColorByDragState(this.ShapeConfigurationWithFill()?.Fill ?? SKColors.Transparent, CurrentStateFillOpacity);
        patternPaint.IsAntialias = false;
        patternPaint.StrokeWidth = strokeWidth;
            
        patternCanvas.DrawLine(0f, 0, 0, spacing, patternPaint);
        if (isCrossHatch)
        {
            patternCanvas.DrawLine(0f, 0, spacing, 0, patternPaint);
        }
            
        // Create shader with rotation matrix
        var rotationMatrix = SKMatrix.CreateScale(0.1f, 0.1f).PostConcat(SKMatrix.CreateRotationDegrees(45));
        var patternShader = SKShader.CreateBitmap(pattern, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, rotationMatrix);
        var center = new SKPoint(Bounds.MidX, Bounds.MidY);

        // Add radial gradient overlay
        var radialGradient = SKShader.CreateRadialGradient(
            center,
            1f,
            [
                SKColors.White.WithAlpha(204),
                SKColors.White.WithAlpha(48)
            ],
            [0f, 1f],
            SKShaderTileMode.Clamp,
            SKMatrix.CreateScale(Bounds.Width / 2, Bounds.Height / 2, center.X, center.Y)
        );

        // Combine pattern and gradient
        var finalShader = radialGradient != null
            ? SKShader.CreateCompose(patternShader, radialGradient, SKBlendMode.Modulate)
            : patternShader;

        return new SKPaint
        {
            Shader = finalShader,
            Style = SKPaintStyle.Fill,
            IsAntialias = true,
        };
    }

    /// <summary>
    /// A selected outline sits one pixel outside the bounds on every side; the transparent
    /// highlight uses the bounds unchanged.
    /// </summary>
    private void DrawHighlightOutline(SKCanvas canvas)
    {
        var borderWidth = IsSelected ? SelectedBorderWidth : TransparentHighlightBorderWidth;
        var bounds = Bounds;
        if (IsSelected)
        {
            bounds.Inflate(SelectedBorderWidth, SelectedBorderWidth);
        }

        using var paint = new SKPaint
        {
            Color = SelectorColorBorder,
            IsAntialias = true,
            IsStroke = true,
            StrokeWidth = borderWidth
        };
        DrawOutline(canvas, paint, bounds);
    }

    /// <summary>
    /// Subclasses trace their own shape's outline into the given rectangle with the given paint.
    /// </summary>
    protected abstract void DrawOutline(SKCanvas canvas, SKPaint borderPaint, SKRect bounds);

    /// <summary>
    /// Hovered and Moving get a 1-pixel gray border, and an operation target gets a 3-pixel yellow
    /// one. Other states would yield a default colour and zero width, but Draw calls this method
    /// only for those three.
    /// </summary>
    private void DrawDragOutline(SKCanvas canvas)
    {
        var borderColor = DragState switch
        {
            DragDropState.Hovered => SelectorColorBorder,
            DragDropState.Moving => SelectorColorBorder,
            DragDropState.HoveredAsOperationTarget => SwappingTargetColor,
            _ => default
        };
        var borderWidth = DragState switch
        {
            DragDropState.Hovered => SwappingSourceBorderWidth,
            DragDropState.Moving => SwappingSourceBorderWidth,
            DragDropState.HoveredAsOperationTarget => SwappingTargetBorderWidth,
            _ => default
        };

        using var paint = new SKPaint
        {
            Color = borderColor,
            IsAntialias = true,
            IsStroke = true,
            StrokeWidth = borderWidth
        };
        DrawOutline(canvas, paint, Bounds);
    }

    /// <summary>
    /// Dashed gray outline that keeps a fully invisible shape locatable on the canvas.
    /// </summary>
    private void DrawTransparentBackgroundSubstituteOutline(SKCanvas canvas)
    {
        using var paint = new SKPaint
        {
            Color = TransparentBorderColor,
            IsAntialias = true,
            IsStroke = true,
            StrokeWidth = TransparentBorderWidth,
            PathEffect = DashGenerator.GetDash(Abstraction.StrokeTypes.Lines, 1)
        };
        DrawOutline(canvas, paint, Bounds);
    }

    private void DrawSelectors(SKCanvas canvas)
    {
        foreach (var selectorTuple in Selectors)
        {
            DrawSelector(canvas, selectorTuple.Item1, selectorTuple.Item2);
        }
    }

    /// <summary>
    /// All three checks must hold. A missing configuration part makes its comparison null == 0,
    /// which is false, so such a shape is never treated as transparent.
    /// </summary>
    private bool IsBackgroundTransparent =>
        this.ShapeConfigurationWithFill()?.Fill.Alpha == 0
        && this.ShapeConfigurationWithBorderThickness()?.BorderThickness == 0
        && this.ShapeConfigurationWithBorder()?.BorderColor.Alpha == 0;

    /// <summary>
    /// A new paint is built on each access; a configuration without a border gives transparent
    /// colour and zero width.
    /// </summary>
    protected virtual SKPaint BorderPaint => new SKPaint
    {
        Color = this.ShapeConfigurationWithBorder()?.BorderColor ?? SKColors.Transparent,
        StrokeWidth = this.ShapeConfigurationWithBorderThickness()?.BorderThickness ?? 0,
        IsAntialias = true,
        IsStroke = true,
        ImageFilter = BorderShadow?.CreateShadowFilter()
    };

    /// <summary>
    /// Draws a radius-4 filled circle, then a 1-pixel stroke over it; control points use the red
    /// colours instead of white and gray.
    /// </summary>
    protected virtual void DrawSelector(SKCanvas canvas, SKPoint location, ShapePartHit partHit)
    {
        var borderColor = partHit == ShapePartHit.ControlPoint ? SelectorControlPointColorBorder : SelectorColorBorder;
        var fillColor = partHit == ShapePartHit.ControlPoint ? SelectorControlPointColorFill : SelectorColorFill;
        using var fillPaint = new SKPaint
        {
            Color = fillColor,
            IsAntialias = true
        };
        canvas.DrawCircle(location.X, location.Y, 4, fillPaint);
        using var borderPaint = new SKPaint
        {
            Color = borderColor,
            IsAntialias = true,
            IsStroke = true,
            StrokeWidth = 1
        };
        canvas.DrawCircle(location.X, location.Y, 4, borderPaint);
    }

    /// <summary>
    /// Tests a square rather than a circle, so corners of the 16x16 box also count as hits.
    /// </summary>
    protected virtual bool SelectorHitTest(SKPoint selectorCenter, ShapePartHit selectorPart, SKPoint locationToCheck)
    {
        var rect = new SKRect(
            selectorCenter.X - SelectorsRadius,
            selectorCenter.Y - SelectorsRadius,
            selectorCenter.X + SelectorsRadius,
            selectorCenter.Y + SelectorsRadius
        );
        return rect.Contains(locationToCheck);
    }

    /// <summary>
    /// Only the eight edge and corner parts start a resize; any other part returns null, so no
    /// operation is started.
    /// </summary>
    public virtual IShapeOperation? BeginResize(
        IResizableShape[] selectedShapes,
        SKPoint location,
        SKSize canvasSize,
        SnappingRulers snappingRulers,
        ICanvasVisualControl dragDropView,
        ShapePartHit partResized,
        IMultiLevelHistory history,
        Action onFinish,
        Action undoOnFinish)
    {
        if (partResized is not
            (ShapePartHit.TopLeftCorner or ShapePartHit.Top or ShapePartHit.TopRightCorner or
                ShapePartHit.Right or ShapePartHit.BottomRightCorner or ShapePartHit.Bottom
                or ShapePartHit.BottomLeftCorner or ShapePartHit.Left))
        {
            return null;
        }

        return new ResizeOperation(this, selectedShapes, location, canvasSize, snappingRulers, dragDropView, partResized, history, onFinish, undoOnFinish);
    }

    /// <summary>
    /// Converts the target to a delta: width 100 resized to 150 gives deltaX 50.
    /// </summary>
    public void ChangeSizeTo(float width, float height, bool isResizedByUser)
    {
        ChangeSizeBy(width - Bounds.Width, height - Bounds.Height, isResizedByUser);
    }

    /// <summary>
    /// Only Right and Bottom move, so the top-left corner stays fixed. Passing false never clears
    /// an existing IsResizedByUser flag.
    /// </summary>
    public virtual void ChangeSizeBy(float deltaX, float deltaY, bool isResizedByUser)
    {
        var originalBounds = Bounds;
        originalBounds.Right += deltaX;
        originalBounds.Bottom += deltaY;
        Bounds = originalBounds;
        if (isResizedByUser)
        {
            IsResizedByUser = true;
        }
    }

    /// <summary>
    /// The delta is the target minus the current top-left: moving (10,20) to (40,20) gives (30,0).
    /// </summary>
    public void MoveLocationTo(SKPoint location, bool isMovedByUser)
    {
        MoveLocationBy(location - Bounds.Location, isMovedByUser);
    }

    /// <summary>
    /// Offset shifts all four edges, so the size is kept. As with resizing, the user flag is only
    /// ever set here, never cleared.
    /// </summary>
    public virtual void MoveLocationBy(SKPoint delta, bool isMovedByUser)
    {
        var original = Bounds;
        original.Offset(delta);
        Bounds = original;
        if (isMovedByUser)
        {
            IsMovedByUser = true;
        }
    }

    /// <summary>
    /// The base shape accepts drag-drop hover at any pointer location.
    /// </summary>
    public virtual bool GetCanBeDragDropHovered(SKPoint pointerLocation)
    {
        return true;
    }
}
