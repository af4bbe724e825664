/*
 * Visitor over tagging elements with one Visit overload each for generic shapes, buttons, links,
 * the canvas, shells and shot charts. C# picks the overload from the argument's compile-time type,
 * so an argument typed only as IShape reaches the IShape overload.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using ButtonShape = Pelberia.Client.Skia.Shapes.ButtonShape;
using ShellShape = Pelberia.Client.Skia.Shapes.ShellShape;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

public interface ITaggingElementVisitor
{
    void Visit(IShape shape, VizCanvas2 container);
    void Visit(ButtonShape shape, VizCanvas2 container);
    void Visit(ILinkShape linkShape, VizCanvas2 container);
    void Visit(ITaggingCanvas taggingCanvas, VizCanvas2 container);
    void Visit(ShellShape shape, VizCanvas2 container);
    void Visit(ShotChartShape shape, VizCanvas2 container);
}
