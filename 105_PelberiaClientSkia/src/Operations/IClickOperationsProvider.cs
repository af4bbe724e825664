/*
 * Tries to begin a click operation for an actionable shape, given the canvas control and command
 * arguments. The nullable return allows for no operation starting.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Operations;

public interface IClickOperationsProvider
{
    public ClickOperation? TryInvokeBeginClick(IActionableShape shape, ICanvasVisualControl visualRefresher, ExecuteShapeCommandArgs executeShapeCommandArgs);
}
