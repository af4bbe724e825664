using System;
using System.Linq;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Import;
using TelteVel = Pelberia.Client.Import.TelteVel;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using Xunit;

namespace Pelberia.Tests.Client;

public class DrawingImportTests
{
    // An imported drawing's plain rectangle becomes a dashed rectangle with the shape's timing, as
    // a rounded one does.
    [Fact]
    public void A_plain_rectangle_in_an_imported_drawing_becomes_a_dashed_rectangle()
    {
        var shapeType = typeof(Drawing).Assembly.GetType("Pelberia.Client.Import.SCShapedObject")!;
        var rectangle = (SCOverlayShape)Activator.CreateInstance(shapeType, true)!;
        shapeType.GetProperty("ShapeType")!.SetValue(rectangle, TelteVel.SCShapedObjectType.Rectangle);
        shapeType.GetProperty("Fill")!.SetValue(rectangle, new OverlayShapeFill { FillType = TelteVel.SCFillType.Color, Color = SKColors.Blue });
        shapeType.GetProperty("Stroke")!.SetValue(rectangle, new OverlayShapeStroke { Color = SKColors.Red, Width = 2 });
        rectangle.Bounds = SKRect.Create(10, 20, 100, 50);
        rectangle.Timing.StartTime = 3;
        rectangle.Timing.Duration = 4;

        var model = OverlayConverter.TransformToTextOverlay(new Drawing { Size = new SKSize(640, 360), Shapes = new[] { rectangle } });

        var data = model.TextOverlays.Single()!.Data;
        Assert.Equal(ShapeType.DashedRectangle, data.Type);
        var configuration = (ITextOverlayShapeConfiguration)data.ShapeConfiguration;
        Assert.Equal(TimeSpan.FromSeconds(3), configuration.InTime);
        Assert.Equal(TimeSpan.FromSeconds(4), configuration.DurationTime);
    }

    // An event of a package import whose drawing carries no shapes (one read from absent drawing
    // data) becomes a clip without an overlay, as a package-wide drawing without shapes adds none.
    [Fact]
    public void An_event_whose_drawing_has_no_shapes_is_imported_without_an_overlay()
    {
        var package = new Package { Title = "Practice" };
        var set = new Set { Title = "Rebounds", Color = "#ff0000ff" };
        set.Events.Add(new Event { StartTime = 1, EndTime = 2, Drawing = new Drawing() });
        package.Sets.Add(set);

        var (edit, clips) = Converter.TransformToEdit(package);

        Assert.Equal(1, edit.ClipCount);
        Assert.Equal("Rebounds", clips.Single().Clip.Title);
        Assert.Null(clips.Single().Overlay);
    }
}
