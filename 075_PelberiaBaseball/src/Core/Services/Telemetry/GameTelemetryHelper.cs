/*
 * Builds and sends user-action telemetry events for game and practice screens through
 * ISingleGameTelemetry. The view area is derived from the game's runtime type, so callers can pass
 * just an activity name and description and let the Track overloads fill in the rest. A context
 * that already carries a view area is sent unchanged. TrackDataSourceChanged and
 * TrackPracticeSessionListSelected first update shared view-context state in TelemetryViewContext
 * and TelemetrySingleGameEvents, then send their event.
 */
namespace Pelberia.Baseball.Core.Services.Telemetry;

using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Shared high-level user-action telemetry for game navigation and practice session flows.
/// </summary>
public static class GameTelemetryHelper
{
    /// <summary>
    /// Any Game other than a PracticeSession maps to "SingleGame", and so does null, because the
    /// type test fails on null.
    /// </summary>
    public static string ResolveViewArea(Game game) =>
        game is PracticeSession
            ? "SinglePractice"
            : "SingleGame";

    /// <summary>
    /// Only ViewArea is computed; the other three values are copied as given, so a null
    /// actionContext stays null.
    /// </summary>
    public static UserActionTelemetryContext CreateContext(
        Game game,
        string activityName,
        string description,
        string actionContext = null) =>
        new()
        {
            ActivityName = activityName,
            Description = description,
            ActionContext = actionContext,
            ViewArea = ResolveViewArea(game)
        };

    public static void Track(
        this ISingleGameTelemetry telemetry,
        Game game,
        UserActionTelemetryContext context)
    {
        // A caller-supplied view area wins. A null, empty or whitespace one is replaced by
        // rebuilding the context from the game while keeping the other three fields. context
        // itself must not be null, since its ViewArea is read first.
        if (!string.IsNullOrWhiteSpace(context.ViewArea))
        {
            telemetry.TrackUserAction(context);
            return;
        }

        telemetry.TrackUserAction(CreateContext(game, context.ActivityName, context.Description, context.ActionContext));
    }

    /// <summary>
    /// CreateContext always yields a non-empty ViewArea, so the delegated Track call always takes
    /// the early-return branch.
    /// </summary>
    public static void Track(
        this ISingleGameTelemetry telemetry,
        Game game,
        string activityName,
        string description,
        string actionContext = null) =>
        Track(telemetry, game, CreateContext(game, activityName, description, actionContext));

    public static void TrackDataSourceChanged(
        ISingleGameTelemetry telemetry,
        string viewArea,
        DataSourceType dataSourceType)
    {
        // The enum name (for example, Manual for DataSourceType.Manual) is stored as the view's
        // data source and also sent as the action context; the store happens before the event is
        // tracked.
        var actionContext = dataSourceType.ToString();
        TelemetryViewContext.UpdateDataSource(viewArea, actionContext);
        telemetry.TrackUserAction(new UserActionTelemetryContext
        {
            ActivityName = "filter.dataSource",
            Description = "User changed data source",
            ActionContext = actionContext,
            ViewArea = viewArea
        });
    }

    public static void TrackPracticeSessionListSelected(
        ISingleGameTelemetry telemetry,
        PracticeSession session,
        DataSourceType dataSourceType,
        Pelberia.Baseball.Model.Games.League league,
        Pelberia.Baseball.Model.Games.Season season,
        Pelberia.Baseball.Model.Games.Team team)
    {
        // The formatted practice type is used twice: it is stored in the practice view context and
        // sent as the event's action context.
        var actionContext = UserActionTelemetryFormatters.FormatPracticeSessionType(session.PracticeType);
        // League, season and team may be null, and their id and name are then passed as null.
        // session must not be null, because its Id and PracticeType are read directly.
        TelemetrySingleGameEvents.SetPracticeSessionViewContext(
            dataSourceType.ToString(),
            league?.Id.Id,
            league?.Name,
            season?.Id.Id,
            season?.Name,
            team?.Id.Id,
            team?.Name,
            session.Id.Id,
            actionContext);

        // The view area is fixed to SinglePractice here rather than resolved from a game.
        telemetry.TrackUserAction(new UserActionTelemetryContext
        {
            ActivityName = "sessionSelected",
            Description = "User selected practice session from list",
            ActionContext = actionContext,
            ViewArea = TelemetryViewAreas.SinglePractice
        });
    }
}
