/*
 * Single-game telemetry that tracks game selection, practice-session selection and user actions,
 * each described by a context object.
 */
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public interface ISingleGameTelemetry
{
    void TrackGameSelected(SingleGameSelectionTelemetryContext context);
    void TrackPracticeSessionSelected(PracticeSessionSelectionTelemetryContext context);
    void TrackUserAction(UserActionTelemetryContext context);
}
