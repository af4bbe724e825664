/*
 * Implements ISingleGameTelemetry with empty methods, so callers can hold a telemetry object that
 * records no game, practice-session or user-action events.
 */
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public sealed class NullSingleGameTelemetry : ISingleGameTelemetry
{
    public void TrackGameSelected(SingleGameSelectionTelemetryContext context)
    {
    }

    public void TrackPracticeSessionSelected(PracticeSessionSelectionTelemetryContext context)
    {
    }

    public void TrackUserAction(UserActionTelemetryContext context)
    {
    }
}
