using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;

/// <summary>
/// A semicircular angle shape for measuring angles on the slide. It's a zero-thickness, angled line with a control point to control the vertex of the angle.
/// </summary>
public class AngleShape : LineShape<ITextOverlayAngleShapeConfiguration>
{
    readonly Shadow _shadow = new Shadow(new SKPoint(0, 0), new SKPoint(3, 3), new SKColor(0, 0, 0, 200));

    public AngleShape(ITextOverlayAngleShapeConfiguration config, Guid id, SKRect? bounds = null)
        : base(config, id, bounds)
    {
    }

    public override Shadow? BorderShadow => _shadow;

    public override bool IsAlignableToGrid => false;

    /// <summary>
    /// Depending on the shape type, set the creation point of the shape.
    /// </summary>
    public override void Created()
    {
        // The control point starts at the centre of the bounds, between the two arm ends at
        // opposite corners.
        Configuration.CurvePoint = (Bounds.Location + new SKPoint(Bounds.Width / 2f, Bounds.Height / 2f));
    }

    /// <summary>
    /// Draw a simple angle dial and the angle size read-out.
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="paint"></param>
    /// <param name="isEditing"></param>
    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        base.DrawContent(canvas, paint, isEditing);

        var fromPoint = Bounds.Location;
        var middlePoint = ControlPoint;
        var toPoint = Bounds.Location + new SKPoint(Bounds.Width, Bounds.Height);

        const double DegreesPerRad = 180 / Math.PI;

        var angleRadFrom = Math.Atan2(fromPoint.Y - middlePoint.Y, fromPoint.X - middlePoint.X);
        var angleRadTo = Math.Atan2(toPoint.Y - middlePoint.Y, toPoint.X - middlePoint.X);
        // Adding 2π before the modulo keeps the sweep in [0, 2π); for example, from = -90° and to
        // = 0° gives 270°, not -90°, so the arc is always measured one way round.
        var angleSizeRad = (angleRadFrom - angleRadTo + 2 * Math.PI) % (2 * Math.PI);
        var angleSizeDeg = angleSizeRad * DegreesPerRad;

        var angleSizeText = $"{angleSizeDeg:n1}°";

        // The dial radius is capped at 40 and at half the shorter arm, so the arc stays inside
        // both arms; arms of 30 and 100 give a radius of 15.
        var radius = (float)Math.Min(40, 0.5 * Math.Min(
                                (fromPoint - middlePoint).Length,
                                (toPoint - middlePoint).Length));

        // The arc starts on the "to" arm and sweeps the same angle as the read-out, so it ends on
        // the "from" arm.
        var startAngle = (float)(angleRadTo * DegreesPerRad);
        var sweepAngle = (float)(angleSizeRad * DegreesPerRad);
        var circleBounds = new SKRect(
                            middlePoint.X - radius,
                            middlePoint.Y - radius,
                            middlePoint.X + radius,
                            middlePoint.Y + radius);

        canvas.DrawArc(
            circleBounds, startAngle, sweepAngle, false, BorderPaint);

        var textWidth = BorderPaint.MeasureText(angleSizeText);
        var textPosition = new SKPoint(middlePoint.X - textWidth / 2f, middlePoint.Y - 10);

        using SKPaint fillPaint = new()
        {
            Color = Configuration.BorderColor,
            TextSize = 20,
            Style = SKPaintStyle.Fill,
            SubpixelText = true
        };

        using SKFont borderColorFont = SKFontGenerator.CreateSKFont(fillPaint);

        // Choose to either use black or white for max contrast or use border color
        var contrastingColor = Configuration.BorderColor
                .ChooseBestContrastColor(SKColors.Black, SKColors.White)
                .WithAlpha(191); // 0.75 * 255 → rounds to 191

        using SKPaint outlinePaint = new()
        {
            Color = contrastingColor,
            TextSize = 20,
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 2,
            SubpixelText = true
        };

        // The stroked contrasting outline is drawn before the fill, so the fill covers its inner
        // half and the text stays readable on any background.
        canvas.DrawText(angleSizeText,
            textPosition.X,
            textPosition.Y,
            borderColorFont,
            outlinePaint);

        canvas.DrawText(angleSizeText,
            textPosition.X,
            textPosition.Y,
            borderColorFont,
            fillPaint);
    }
}
