/*
 * Turns a Ctrl plus vertical mouse wheel event into one signed zoom step, passed to the callback,
 * and reports whether the event was consumed.
 */
using System;
using Avalonia.Input;

namespace Pelberia.Editor.View.Utilities;

internal static class TimelineZoomWheelHelper
{
    public static bool TryHandleCtrlWheelZoom(
        KeyModifiers keyModifiers,
        double deltaY,
        double tickFrequency,
        double smallChange,
        Action<double> adjustScaleByLogStep)
    {
        if (adjustScaleByLogStep == null)
        {
            return false;
        }

        // Only handle zoom gesture when ctrl is pressed.
        if (!keyModifiers.HasFlag(KeyModifiers.Control))
        {
            return false;
        }

        // Only the sign of the delta counts, so a delta of 3 and a delta of 120 both give one
        // step. A zero delta is left unhandled.
        double direction = deltaY > 0d ? 1d : (deltaY < 0d ? -1d : double.NaN);
        if (double.IsNaN(direction))
        {
            return false;
        }

        // With deltaY -120, tickFrequency 0 and smallChange 0.25, the callback gets -0.25. If both
        // are 0 or less, the step is 0.1.
        double step = tickFrequency > 0d ? tickFrequency : (smallChange > 0d ? smallChange : 0.1d);
        adjustScaleByLogStep(direction * step);
        return true;
    }
}
