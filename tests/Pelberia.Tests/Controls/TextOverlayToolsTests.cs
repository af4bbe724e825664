using Newtonsoft.Json.Linq;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

public class TextOverlayToolsTests
{
    // A free hand drawing is saved with its path and comes back as the same drawing.
    [Fact]
    public void FreeHandDrawingLoadsBackWithItsPath()
    {
        var path = new SKPath();
        path.MoveTo(10, 10);
        path.LineTo(60, 30);
        path.LineTo(90, 80);
        var model = new TextOverlayModelV2
        {
            TextOverlays =
            [
                new TextOverlayData
                {
                    Data = new KnownTextOverlayData
                    {
                        Type = ShapeType.FreeHand,
                        ShapeConfiguration = new FreeHandDrawShapeConfigurationViewModel { Path = path, BorderColor = SKColors.Yellow },
                        Bounds = new SKRect(10, 10, 90, 80),
                        Id = Guid.NewGuid().ToString(),
                    },
                    AdditionalData = new Dictionary<string, JToken>(),
                },
            ],
        };

        var json = new TextOverlaySerializerV2().Serialize(model, compact: true);
        var data = Assert.Single(new TextOverlayDeserializerV2().Deserialize(json).TextOverlays).Data;

        var read = Assert.IsType<FreeHandDrawShapeConfigurationViewModel>(data.ShapeConfiguration);
        Assert.Equal(SKColors.Yellow, read.BorderColor);
        Assert.Equal(path.ToSvgPathData(), read.Path!.ToSvgPathData());
    }

    // A free hand drawing saved with no path loads back, rather than failing the whole load.
    [Fact]
    public void FreeHandDrawingWithoutPathLoadsBack()
    {
        var model = new TextOverlayModelV2
        {
            TextOverlays =
            [
                new TextOverlayData
                {
                    Data = new KnownTextOverlayData { Type = ShapeType.FreeHand, ShapeConfiguration = new FreeHandDrawShapeConfigurationViewModel { Path = null }, Bounds = new SKRect(10, 10, 90, 80), Id = Guid.NewGuid().ToString() },
                    AdditionalData = new Dictionary<string, JToken>(),
                },
            ],
        };

        var json = new TextOverlaySerializerV2().Serialize(model, compact: false);
        var data = Assert.Single(new TextOverlayDeserializerV2().Deserialize(json).TextOverlays).Data;

        Assert.Null(Assert.IsType<FreeHandDrawShapeConfigurationViewModel>(data.ShapeConfiguration).Path);
    }

    // Uncircled player stickers show their number, not just the empty 40x40 frame.
    [Fact]
    public void UncircledPlayerStickersDrawTheirNumber()
    {
        foreach (var type in new[] { StickerTypes.Player1, StickerTypes.PlayerDefense1 })
        {
            using var path = SKPath.ParseSvgPathData(StickersRepository.StickerPaths[type].SvgPath);
            Assert.True(path.PointCount > 2, type.ToString());
        }
    }

    // The sticker picker offers every sticker type, so each one needs its drawing.
    [Fact]
    public void EveryStickerTypeHasADrawing()
    {
        Assert.All(Enum.GetValues<StickerTypes>(), type => Assert.False(string.IsNullOrEmpty(StickersRepository.StickerPaths[type].SvgPath)));
    }

    private sealed class AutoSizedBox(EditableTextBoxShapeConfiguration configuration)
        : ShapeBase<EditableTextBoxShapeConfiguration>(configuration, Guid.NewGuid()), IAutoSizingTextShape
    {
        // The text is 600 by 20 and wraps to the width it is given.
        public SKSize MeasureText(string text, SKSize availableSize, bool canTruncate) => new(Math.Min(600, availableSize.Width), 20);
        public void AutoSize(SKSize canvasMaxPoint) => TextBoxShapeAutoSizer.AutoSize<AutoSizedBox, EditableTextBoxShapeConfiguration>(this, canvasMaxPoint);
        public override bool HitTest(SKPoint location, out ShapePartHit partHit) { partHit = default; return false; }
        public override void Draw(SKCanvas canvas, SKImageInfo info, bool isEditing) { }
        public override IEnumerable<SKPoint> GetSelectablePoints() => [];
    }

    // A centred text box grows both ways from its centre, so its text has twice the room to the nearer
    // canvas edge before it wraps.
    [Fact]
    public void CentredTextBoxGrowsBothWaysToFitItsText()
    {
        var box = new AutoSizedBox(new EditableTextBoxShapeConfiguration { Text = "wide", HorizontalAlignment = SKTextAlign.Center, VerticalAlignment = VerticalAlignment.Center })
        {
            Bounds = new SKRect(350, 150, 450, 250),
        };

        box.AutoSize(new SKSize(1000, 400));

        Assert.Equal(new SKRect(97.5f, 187.5f, 702.5f, 212.5f), box.Bounds);
    }
}
