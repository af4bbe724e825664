using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

// Tagging boards pick the shape part under the pointer (body or resize handle) and snap new
// shapes to the board grid.
public class TaggingShapeHitTestTests
{
    private sealed class Board(BorderedShapeConfigurationViewModel config) : RectangleShape<BorderedShapeConfigurationViewModel>(config, Guid.NewGuid());

    [Fact]
    public void HandlesAreHitOnlyOnASelectedShape()
    {
        var shape = new Board(new BorderedShapeConfigurationViewModel()) { Bounds = new SKRect(100, 100, 300, 200) };

        Assert.True(shape.HitTest(new SKPoint(101, 101), out var part));
        Assert.Equal(ShapePartHit.Inside, part);
        Assert.False(shape.HitTest(new SKPoint(50, 50), out part));
        Assert.Equal(ShapePartHit.None, part);

        shape.IsSelected = true;
        Assert.True(shape.HitTest(new SKPoint(101, 101), out part));
        Assert.Equal(ShapePartHit.TopLeftCorner, part);
        Assert.True(shape.HitTest(new SKPoint(300, 150), out part));
        Assert.Equal(ShapePartHit.Right, part);
    }

    [Fact]
    public void NewShapesSnapToTheNearestGridPoint()
    {
        Assert.Equal(new SKPoint(20, 40), SnapToGridUtilities.AlignLocationToGridIfEnabled(true, new SKPoint(24, 35), 10));
        Assert.Equal(new SKPoint(24, 35), SnapToGridUtilities.AlignLocationToGridIfEnabled(false, new SKPoint(24, 35), 10));
    }
}
