/*
 * Writes one user-activity event. It fills in the view context, builds the analytics tags and logs
 * them at Information level under the activity name, then records a merged copy with
 * TelemetryDebugRecorder. Nothing is logged or recorded while telemetry is disabled or while the
 * analytics logger is null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetryUserActivityWriter
{
    public static void Track(
        string activityName,
        TelemetryViewContextSnapshot? viewContext = null,
        string? actionContext = null,
        string? viewArea = null,
        double? durationMs = null,
        int? actionCount = null,
        KeyValuePair<string, object?>[]? additionalTags = null)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        var logger = OpenTelemetryClient.Instance.AnalyticsLogger;
        if (logger is null)
            return;

        // Only a null argument is replaced. The stored Empty sentinel becomes null, so tags are
        // built with no snapshot, while a caller's own snapshot is used as given.
        viewContext ??= ReferenceEquals(TelemetryViewContext.Current, TelemetryViewContext.Empty)
            ? null
            : TelemetryViewContext.Current;

        actionContext = TelemetryNaming.FormatActionContext(actionContext);
        // An explicit viewArea wins over the snapshot's own area. The action count is passed as an
        // invariant string, so 3 becomes "3".
        var tagList = TelemetryContextTagBuilder
            .BuildAnalyticsLogTags(
                snapshot: viewContext,
                actionContext: actionContext,
                viewAreaOverride: viewArea ?? viewContext?.ViewArea,
                actionCount: actionCount?.ToString(CultureInfo.InvariantCulture))
            .ToList();

        // Caller tags are appended after the context tags and before the duration is applied.
        if (additionalTags is not null)
            tagList.AddRange(additionalTags);

        var eventTags = TelemetryContextTagBuilder.WithActivityDurationMs(
            tagList.ToArray(),
            viewContext,
            durationMs);

        logger.WriteAnalyticsLog(LogLevel.Information, activityName, eventTags);

        // The debug recorder receives tags merged from the ones just logged, so it reflects what
        // was written.
        var debugTags = TelemetryContextTagBuilder.MergeAnalyticsContextTags(eventTags);

        TelemetryDebugRecorder.RecordUserActivity(activityName, debugTags);
    }
}
