using Newtonsoft.Json.Linq;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Skia.Primitives;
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
}
