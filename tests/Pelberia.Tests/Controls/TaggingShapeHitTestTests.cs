using System.Reactive.Concurrency;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

// Tagging boards pick the shape part under the pointer (body or resize handle) and snap new
// shapes to the board grid.
public class TaggingShapeHitTestTests
{
    private sealed class Board(BorderedShapeConfigurationViewModel config) : RectangleShape<BorderedShapeConfigurationViewModel>(config, Guid.NewGuid());

    private sealed class CanvasHost : ICanvasVisualControl
    {
        public INativeHost PlatformService => null!;
        public bool IsHitTestOnShape(IShape shape, SKPoint location) => false;
        public IShape GetHitShape(SKPoint location, out ShapePartHit hitPoint) { hitPoint = ShapePartHit.None; return null!; }
        public void InvalidateVisual() { }
        public void InvalidateLayout() { }
    }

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

    // A plain click on a shape that sits off the board grid only picks it: the shape is snapped to
    // the grid when it is dragged, a step that undo can take back, not on the click.
    [Fact]
    public void A_click_without_a_drag_leaves_a_shape_off_the_grid_where_it_was()
    {
        var shape = new Board(new BorderedShapeConfigurationViewModel()) { Bounds = new SKRect(103, 104, 303, 204) };
        var operation = new DragDropOperation(shape, new[] { shape }, new SKPoint(150, 150), new SKSize(1000, 1000),
            new SKRect(100, 100, 300, 200), null, new CanvasHost(), null!, new MultilevelHistory(ImmediateScheduler.Instance),
            false, _ => { }, () => { }, () => { });

        operation.MouseMove(new SKPoint(151, 150), isWithinClickRange: true, ModifierKeys.None);
        operation.Finish(new SKPoint(151, 150));

        Assert.Equal(new SKRect(103, 104, 303, 204), shape.Bounds);
    }
}
