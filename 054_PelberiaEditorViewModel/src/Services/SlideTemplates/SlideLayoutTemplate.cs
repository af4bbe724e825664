/*
 * Builds the default slide layout: two centred, wrapping white text boxes, a larger title above a
 * smaller comment, placed inside a margin of the text overlay canvas.
 */
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Layout;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Services.SlideTemplates;

public class SlideLayoutTemplate
{

    public List<TextOverlayData> Shapes { get; set; } = new();
    public static SlideLayoutTemplate CreateDefault()
    {
        var bounds = SKRect.Create(Pelberia.Client.Controls.TextOverlay.ViewModels.TextOverlayDefaults.CanvasSize);
        // Negative inflation shrinks the rect by 20 on every side to leave a margin; for instance,
        // a canvas 1000 tall would give bounds from 20 to 980 with MidY at 500.
        bounds.Inflate(-20, -20);

        // The title ends 10 above the middle and is bottom-aligned, and the comment starts 20
        // below it and is top-aligned, so both text blocks sit against a 30-unit gap; with MidY
        // 500, the title ends at 490 and the comment starts at 520.
        return new SlideLayoutTemplate
        {
            Shapes =
            [
                CreateShape(TitleSlideTextRole.Title, new SKRect(bounds.Left, bounds.Top, bounds.Right, bounds.MidY - 10), 30, VerticalAlignment.Bottom),
                CreateShape(TitleSlideTextRole.Comment, new SKRect(bounds.Left, bounds.MidY + 20, bounds.Right, bounds.Bottom), 22, VerticalAlignment.Top)
            ]
        };
    }

    private static TextOverlayData CreateShape(
        TitleSlideTextRole role,
        SKRect bounds,
        ushort fontSize,
        VerticalAlignment verticalAlignment = VerticalAlignment.Center)
    {
        // Each box is stroked with a transparent border and has a transparent fill, so only the
        // text shows.
        return new TextOverlayData
        {
            Data = new KnownTextOverlayData
            {
                Type = Pelberia.Client.Skia.Primitives.ShapeType.TitleSlideTextBox,
                Bounds = bounds,
                ShapeConfiguration = new TitleSlideTextBoxShapeConfiguration
                {
                    FamilyName = "Arial",
                    Role = role,
                    FontSize = fontSize,
                    Color = SKColors.White,
                    HorizontalAlignment = SKTextAlign.Center,
                    VerticalAlignment = verticalAlignment,
                    WrapText = true,
                    IsStroked = true,
                    BorderColor = SKColors.Transparent,
                    BorderThickness = 2,
                    Fill = SKColors.Transparent,
                    TimingMode = Pelberia.Client.Skia.Shapes.Enums.TimingMode.Auto
                }
            }
        };
    }
}
