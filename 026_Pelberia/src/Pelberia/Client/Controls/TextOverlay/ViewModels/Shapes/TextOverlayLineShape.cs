/*
 * Defines the text overlay's line, multi-line and closed region shapes on top of the shared line
 * shape bases, each with the same fixed shadow. The multi-line and region shapes keep their points
 * in the configuration, so changing Points changes the configuration itself. The multi-line shape
 * picks its dash by line element type and draws end shapes from its first and last three points.
 * The region closes its outline, dashes by its own dash type and fills.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using StrokeTypes = Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;

public class TextOverlayLineShape : LineShape<ITextOverlayLineShapeConfiguration>
{
    /// <summary>
    /// The same shadow values appear in all three shapes in this file, so changing the look means
    /// changing all three fields.
    /// </summary>
    private readonly Shadow _shadow = new(new SKPoint(0, 0), new SKPoint(3, 3), new SKColor(0, 0, 0, 200));
    public override Shadow BorderShadow => _shadow;

    public TextOverlayLineShape(ITextOverlayLineShapeConfiguration config, Guid id, SKRect? bounds = null) : base(config, id, bounds)
    {
    }
}

public class TextOverlayMultiLineShape : MultiLineShape<ITextOverlayMultiLineShapeConfiguration>
{
    private readonly Shadow _shadow = new(new SKPoint(0, 0), new SKPoint(3, 3), new SKColor(0, 0, 0, 200));
    public override Shadow BorderShadow => _shadow;

    public override List<SKPoint?> Points
    {
        get => Configuration.Points;
        set => Configuration.Points = value;
    }

    public override bool IsDribbleLine => Configuration.LineElementType == LineElementTypes.DribblingLines;
    public override bool IsClosedLine => false;

    public TextOverlayMultiLineShape(ITextOverlayMultiLineShapeConfiguration config, Guid id, SKRect? bounds = null) : base(config, id, bounds)
    {
        // A configuration with no point list gets an empty one, so Points is not null once
        // construction ends.
        Points ??= new List<SKPoint?>();
    }

    /// <summary>
    /// Only passing and shooting lines get a dash, scaled by border thickness; every other type draws
    /// solid.
    /// </summary>
    protected override SKPathEffect? GetDashEffectForLineType()
    {
        return Configuration.LineElementType switch
        {
            LineElementTypes.PassingLine => DashGenerator.GetDash(StrokeTypes.DashedOutlineThick, Configuration.BorderThickness),
            LineElementTypes.ShootingLine => DashGenerator.GetDash(StrokeTypes.DashedOutline, Configuration.BorderThickness),
            _ => null
        };
    }

    protected override void OnDrawLastSegment(SKCanvas canvas, SKPaint borderPaint)
    {
        // Points[lastIndex - 1] is indexed directly, so the list must hold at least two entries
        // when this runs. A null entry there turns on override180 for the end tangent.
        int lastIndex = Points.Count - 1;

        SKPoint p1 = GetPoint(lastIndex - 2);
        SKPoint p2 = GetPoint(lastIndex - 1);
        SKPoint p3 = GetPoint(lastIndex);

        bool override180 = !Points[lastIndex - 1].HasValue;

        LineShapeHelper.PositionAndTangent endPointData = LineShapeHelper.GetEndPointAndTangent(p1, p2, p3, override180);

        using SKPath? endingPath = LineShapeHelper.GetEndingPath(Configuration.EndArrowShape, endPointData, borderPaint);

        // The helper's result is nullable. A null path draws nothing, and the using declaration
        // disposes any returned path when the method ends.
        if (endingPath != null)
        {
            canvas.DrawPath(endingPath, borderPaint);
        }
    }

    protected override void OnDrawFirstSegment(SKCanvas canvas, SKPaint borderPaint)
    {
        SKPoint p1 = GetPoint(0);
        SKPoint p2 = GetPoint(1);
        SKPoint p3 = GetPoint(2);

        // Mirrors the last segment: indexes 0 to 2 give the start tangent, and a null second point
        // turns on override180.
        bool override180 = !Points[1].HasValue;

        LineShapeHelper.PositionAndTangent startPointData = LineShapeHelper.GetStartPointAndTangent(p1, p2, p3, override180);

        using SKPath? startingPath = LineShapeHelper.GetEndingPath(Configuration.BeginArrowShape, startPointData, borderPaint);

        if (startingPath != null)
        {
            canvas.DrawPath(startingPath, borderPaint);
        }
    }
}

public class TextOverlayRegionShape : MultiLineShape<IRegionConfiguration>
{
    private readonly Shadow _shadow = new(new SKPoint(0, 0), new SKPoint(3, 3), new SKColor(0, 0, 0, 200));
    public override Shadow BorderShadow => _shadow;

    public override List<SKPoint?> Points
    {
        get => Configuration.Points;
        set => Configuration.Points = value;
    }

    public override bool IsClosedLine => true;

    public TextOverlayRegionShape(IRegionConfiguration config, Guid id, SKRect? bounds = null) : base(config, id, bounds)
    {
        Points ??= new List<SKPoint?>();
    }

    /// <summary>
    /// The region dashes by its own DashType and border thickness rather than by a line element
    /// type.
    /// </summary>
    protected override SKPathEffect GetDashEffectForLineType()
    {
        return DashGenerator.GetDash(Configuration.DashType, Configuration.BorderThickness);
    }

    protected override void OnDrawFill(SKCanvas canvas, SKPaint paint, SKPath path)
    {
        // The style and fill type are set on the objects passed in, so they stay changed for the
        // caller afterwards. Winding uses the nonzero rule, so parts where the outline crosses
        // itself in the same direction stay filled.
        paint.Style = SKPaintStyle.Fill;
        path.FillType = SKPathFillType.Winding;
        canvas.DrawPath(path, paint);
    }
}
