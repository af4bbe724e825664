/*
 * Builds a model with one dashed-rectangle overlay, passes it through the V2 serializer and
 * deserializer, and checks the shape type, the bounds, the configuration class and each value set
 * on the loaded copy. The timing mode does not round-trip by itself: the test writes it into the
 * flags before saving and reads it back out of them after loading.
 */
using Newtonsoft.Json.Linq;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

// Text overlays are saved as JSON (V2) and loaded back; each shape keeps its configuration class
// and values, and the timing mode travels in the boolean flags written before saving.
public class TextOverlaySerializationTests
{
    [Fact]
    public void SavedOverlayLoadsBackWithItsConfigurationAndTimingMode()
    {
        var configuration = new DashedRectangleShapeConfiguration
        {
            DashType = StrokeTypes.LineDot,
            BorderColor = SKColors.Red,
            BorderThickness = 3,
            InTime = TimeSpan.FromSeconds(2),
            TimingMode = TimingMode.DisplayForFullClip,
        };
        // The mode is turned into flags before the model is saved, since the flags are what the
        // JSON carries.
        configuration.WriteTimingModeToProperties();
        var model = new TextOverlayModelV2
        {
            TextOverlays =
            [
                new TextOverlayData
                {
                    Data = new KnownTextOverlayData
                    {
                        Type = ShapeType.OutlinedRectangle,
                        ShapeConfiguration = configuration,
                        Bounds = new SKRect(10, 20, 110, 70),
                        Id = Guid.NewGuid().ToString(),
                    },
                    AdditionalData = new Dictionary<string, JToken>(),
                },
            ],
        };

        // compact: true selects the compact JSON form, so the round trip is checked in that form.
        var json = new TextOverlaySerializerV2().Serialize(model, compact: true);
        var loaded = new TextOverlayDeserializerV2().Deserialize(json);

        var data = Assert.Single(loaded.TextOverlays).Data;
        Assert.Equal(ShapeType.OutlinedRectangle, data.Type);
        Assert.Equal(new SKRect(10, 20, 110, 70), data.Bounds);
        // IsType fails unless the loaded configuration is exactly this class, so a general shape
        // configuration would not pass.
        var read = Assert.IsType<DashedRectangleShapeConfiguration>(data.ShapeConfiguration);
        Assert.Equal(StrokeTypes.LineDot, read.DashType);
        Assert.Equal(SKColors.Red, read.BorderColor);
        Assert.Equal((ushort)3, read.BorderThickness);
        Assert.Equal(TimeSpan.FromSeconds(2), read.InTime);
        // The loaded TimingMode is filled from the flags only by this call, and the assertion
        // below depends on it.
        read.ReadTimingModeFromProperties();
        Assert.Equal(TimingMode.DisplayForFullClip, read.TimingMode);
    }
}
