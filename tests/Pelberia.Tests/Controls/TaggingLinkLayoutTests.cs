using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

// A link on a tagging board is drawn from the centre of the button it starts at to the centre of
// the button it points at, registers in both buttons' Links, and follows them when they move.
public class TaggingLinkLayoutTests
{
    [Fact]
    public void LinkRunsBetweenItsButtonsAndFollowsThem()
    {
        var from = new ButtonShape(new ExtendedShapeConfigurationViewModel(), Guid.NewGuid(), ShapeType.Action, new SKRect(0, 0, 100, 40));
        var to = new ButtonShape(new ExtendedShapeConfigurationViewModel(), Guid.NewGuid(), ShapeType.Action, new SKRect(200, 100, 300, 140));

        var link = new LinkShape<LinkShapeConfigurationViewModel>(new LinkShapeConfigurationViewModel(from, to), Guid.NewGuid());

        Assert.Contains(link, from.Links);
        Assert.Contains(link, to.Links);
        Assert.Equal(new SKRect(50, 20, 250, 120), link.Bounds);

        to.MoveLocationBy(new SKPoint(0, 60), true);

        Assert.Equal(new SKRect(50, 20, 250, 180), link.Bounds);
    }

    // A link bent above the board, or a button dragged past its left edge, is saved with negative
    // coordinates ("-10--5-40-25"); loading the board gives them back as they were.
    [Fact]
    public void NegativeBoundsAndCurvePointsLoadAsSaved()
    {
        var bounds = new SKRect(-10, -5, 40, 25);
        SKPoint? curvePoint = new SKPoint(-30, 15);

        Assert.Equal(bounds, SKConvert.CreateRectFromXmlString(bounds.ToXmlString()));
        Assert.Equal(curvePoint, SKConvert.CreatePointFromXmlString(curvePoint.ToXmlString()));
    }
}
