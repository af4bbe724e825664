/*
 * Records single-game and practice-session telemetry events and keeps the shared view context in
 * TelemetryViewContext current for them. Selection methods replace the stored context with a new
 * snapshot and then pass that snapshot to TelemetryUserActivityWriter.Track. TrackUserAction
 * builds a snapshot for one event from the stored context and does not store it. Every public
 * method returns at once while telemetry is disabled, so no context is stored then either.
 */
using System.Globalization;

namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetrySingleGameEvents
{
    public static void TrackGameSelected(
        string? dataSource,
        string? leagueId,
        string? leagueName,
        string? seasonId,
        string? seasonName,
        string? teamId,
        string? teamName,
        string gameId,
        string? scoutingType)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        // Replaces the stored context instead of merging into it, so player, video and search
        // fields from the previous context are not carried over.
        TelemetryViewContext.Current = new TelemetryViewContextSnapshot
        {
            ViewArea = "SingleGame",
            ViewDataSource = dataSource,
            ViewLeagueId = leagueId,
            ViewLeagueName = leagueName,
            ViewSeasonId = seasonId,
            ViewSeasonName = seasonName,
            ViewTeamId = teamId,
            ViewTeamName = teamName,
            ViewScoutingType = scoutingType,
            ViewExpression = BuildViewExpression(gameId),
        };

        // Reads Current back right after storing it, so the event carries the snapshot just built.
        TelemetryUserActivityWriter.Track(
            activityName: "gameSelected",
            viewContext: TelemetryViewContext.Current,
            viewArea: "SingleGame");
    }

    public static void TrackUserAction(
        string activityName,
        string? description,
        string? actionContext = null,
        string? viewArea = null)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        // The resolved snapshot always has a non-blank ViewArea: the caller's area when given,
        // else the stored one, else "SingleGame". That area is the one reported.
        var viewContext = ResolveViewContext(viewArea);
        var resolvedViewArea = viewContext.ViewArea ?? viewArea ?? "SingleGame";

        TelemetryUserActivityWriter.Track(
            activityName: activityName,
            viewContext: viewContext,
            actionContext: actionContext,
            viewArea: resolvedViewArea);
    }

    /// <summary>
    /// Builds a snapshot for one event and never writes it back to TelemetryViewContext. With a
    /// non-blank viewArea, the stored league, team, player, video and search fields are copied
    /// under that area, or only the area is set when no context exists. A null or blank viewArea
    /// defers to ResolveSingleGameViewContext.
    /// </summary>
    private static TelemetryViewContextSnapshot ResolveViewContext(string? viewArea)
    {
        if (!string.IsNullOrWhiteSpace(viewArea))
        {
            var current = TelemetryViewContext.Current;
            if (ReferenceEquals(current, TelemetryViewContext.Empty))
                return new TelemetryViewContextSnapshot { ViewArea = viewArea };

            return new TelemetryViewContextSnapshot
            {
                ViewArea = viewArea,
                ViewScoutingType = current.ViewScoutingType,
                ViewExpression = current.ViewExpression,
                ViewDataSource = current.ViewDataSource,
                ViewLeagueName = current.ViewLeagueName,
                ViewLeagueId = current.ViewLeagueId,
                ViewSeasonName = current.ViewSeasonName,
                ViewSeasonId = current.ViewSeasonId,
                ViewTeamName = current.ViewTeamName,
                ViewTeamId = current.ViewTeamId,
                ViewPlayerName = current.ViewPlayerName,
                ViewPlayerId = current.ViewPlayerId,
                ViewVideoAssetType = current.ViewVideoAssetType,
                ViewVideoPreroll = current.ViewVideoPreroll,
                ViewVideoAngleCount = current.ViewVideoAngleCount,
                ViewSelectedAngles = current.ViewSelectedAngles,
                ViewSearchPlayerType = current.ViewSearchPlayerType,
                ViewResultsCount = current.ViewResultsCount,
                ViewFilteredResultsCount = current.ViewFilteredResultsCount,
            };
        }

        return ResolveSingleGameViewContext();
    }

    /// <summary>
    /// Returns the stored snapshot object itself when it already names an area. Only a blank area
    /// leads to a copy tagged "SingleGame", which keeps the league, team and player fields but not
    /// the video or search ones. With no context at all, the snapshot holds just the area.
    /// </summary>
    private static TelemetryViewContextSnapshot ResolveSingleGameViewContext()
    {
        var current = TelemetryViewContext.Current;
        if (ReferenceEquals(current, TelemetryViewContext.Empty))
            return new TelemetryViewContextSnapshot { ViewArea = "SingleGame" };

        if (!string.IsNullOrWhiteSpace(current.ViewArea))
            return current;

        return new TelemetryViewContextSnapshot
        {
            ViewArea = "SingleGame",
            ViewScoutingType = current.ViewScoutingType,
            ViewExpression = current.ViewExpression,
            ViewDataSource = current.ViewDataSource,
            ViewLeagueName = current.ViewLeagueName,
            ViewLeagueId = current.ViewLeagueId,
            ViewSeasonName = current.ViewSeasonName,
            ViewSeasonId = current.ViewSeasonId,
            ViewTeamName = current.ViewTeamName,
            ViewTeamId = current.ViewTeamId,
            ViewPlayerName = current.ViewPlayerName,
            ViewPlayerId = current.ViewPlayerId,
        };
    }

    /// <summary>
    /// Builds a JSON-shaped expression from the game id, so "123" becomes {"gameId":"123"}. A null,
    /// empty or whitespace id gives an empty string.
    /// </summary>
    private static string BuildViewExpression(string gameId)
    {
        return string.IsNullOrWhiteSpace(gameId)
            ? string.Empty
            : string.Create(CultureInfo.InvariantCulture, $"{{\"gameId\":\"{gameId}\"}}");
    }

    /// <summary>
    /// Stores a practice-session context under "SinglePractice" without writing an event. The
    /// session is identified only through ViewExpression, and the practice type reaches events only
    /// as action context in TrackPracticeSessionViewed.
    /// </summary>
    public static void SetPracticeSessionViewContext(
        string? dataSource,
        string? leagueId,
        string? leagueName,
        string? seasonId,
        string? seasonName,
        string? teamId,
        string? teamName,
        string practiceSessionId,
        string? practiceType)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        TelemetryViewContext.Current = new TelemetryViewContextSnapshot
        {
            ViewArea = "SinglePractice",
            ViewDataSource = dataSource,
            ViewLeagueId = leagueId,
            ViewLeagueName = leagueName,
            ViewSeasonId = seasonId,
            ViewSeasonName = seasonName,
            ViewTeamId = teamId,
            ViewTeamName = teamName,
            ViewExpression = BuildPracticeViewExpression(practiceSessionId, practiceType),
        };
    }

    public static void TrackPracticeSessionSelected(
        string? dataSource,
        string? leagueId,
        string? leagueName,
        string? seasonId,
        string? seasonName,
        string? teamId,
        string? teamName,
        string practiceSessionId,
        string? practiceType)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        // The context must be stored first, because TrackPracticeSessionViewed reads it from
        // TelemetryViewContext.Current rather than taking it as an argument.
        SetPracticeSessionViewContext(
            dataSource,
            leagueId,
            leagueName,
            seasonId,
            seasonName,
            teamId,
            teamName,
            practiceSessionId,
            practiceType);

        TrackPracticeSessionViewed(practiceType);
    }

    /// <summary>
    /// Passes whatever is stored, including the Empty instance when no session was ever set. The
    /// writer replaces only a null context, so Empty goes through as given, with "SinglePractice"
    /// as the area.
    /// </summary>
    public static void TrackPracticeSessionViewed(string? practiceType)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        TelemetryUserActivityWriter.Track(
            activityName: "sessionViewed",
            viewContext: TelemetryViewContext.Current,
            actionContext: practiceType,
            viewArea: "SinglePractice");
    }

    /// <summary>
    /// Produces "id=" followed by the session id, so "42" gives "id=42". A null, empty or
    /// whitespace id gives an empty string.
    /// </summary>
    private static string BuildPracticeViewExpression(string practiceSessionId, string? practiceType = null)
    {
        return string.IsNullOrWhiteSpace(practiceSessionId)
            ? string.Empty
            : string.Create(CultureInfo.InvariantCulture, $"id={practiceSessionId}");
    }
}
