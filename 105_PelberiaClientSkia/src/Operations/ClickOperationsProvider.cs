using System;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Operations;

public class ClickOperationsProvider : IClickOperationsProvider
{
    /// <summary>
    /// Minimum gap in seconds between two accepted clicks on the same shape.
    /// </summary>
    private const double MinimumInvocationDelay = 0.5;

    public ClickOperation? TryInvokeBeginClick(IActionableShape shape, ICanvasVisualControl visualRefresher, ExecuteShapeCommandArgs executeShapeCommandArgs)
    {
        if (visualRefresher == null) return null;

        if (!shape.IsEnabled)
            return null;

        // If command was invoked just several moments ago, we will prohibit another invocation in order to prevent overacting (especially like when you have button animation and count of executions is high)
        var lastExecute = shape.LastExecuteTime;
        if (lastExecute.HasValue)
        {
            // Math.Abs keeps the delay positive even if the clock moved backwards, e.g. last run
            // 0.3 s in the future gives 0.3 and still blocks.
            var delay = Math.Abs((DateTime.Now - lastExecute.Value).TotalSeconds);
            if (delay < MinimumInvocationDelay)
            {
                return null;
            }
        }

        // Returns null for a missing control, a disabled shape or a too-quick repeat, so callers
        // must handle no operation.
        return new ClickAndAnimateOperation(shape, visualRefresher, executeShapeCommandArgs);
    }
}
