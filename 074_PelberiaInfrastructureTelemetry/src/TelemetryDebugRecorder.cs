/*
 * Keeps an in-memory history of telemetry events for a debug view, with a cursor that steps back
 * and forth through it. Record takes a finished Activity, while RecordUserActivity and
 * RecordSystemActivity take a name and a tag array under the scopes app.analytics and app.system.
 * All three do nothing when telemetry is disabled. Each event is formatted once, when it is
 * recorded, into three display lines and a tooltip of view.* properties, then appended and made
 * current. Every change, including navigation that did not move the cursor, raises Changed outside
 * the lock, and listeners read the state back through GetSnapshot.
 */
namespace Pelberia.Infrastructure.Telemetry;

using System;
using System.Globalization;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

public static class TelemetryDebugRecorder
{
    /// <summary>
    /// Guards _entries and _currentIndex together so the list and the cursor never disagree.
    /// </summary>
    private static readonly object _sync = new object();
    /// <summary>
    /// Computed once when the type is initialized, by reflection over Keys.Properties.
    /// </summary>
    private static readonly string[] ViewPropertyKeys = GetViewPropertyKeys();
    /// <summary>
    /// Entries are removed only by Clear.
    /// </summary>
    private static readonly List<TelemetryDebugEntry> _entries = new List<TelemetryDebugEntry>();
    /// <summary>
    /// -1 means there is no current entry. Otherwise it indexes _entries, and every new record
    /// moves it to the newest entry.
    /// </summary>
    private static int _currentIndex = -1;

    /// <summary>
    /// Raised after the lock is released, so handlers that call GetSnapshot do not run while this
    /// class holds it.
    /// </summary>
    public static event Action? Changed;

    public static void Record(Activity activity)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        if (activity == null)
        {
            return;
        }

        // Formatting happens before taking the lock, so reading tags and building strings does not
        // block other callers.
        var entry = FormatActivity(activity);
        lock (_sync)
        {
            _entries.Add(entry);
            // A new entry becomes current even if the user was viewing an older one.
            _currentIndex = _entries.Count - 1;
        }

        Changed?.Invoke();
    }

    public static void RecordUserActivity(
        string activityName,
        KeyValuePair<string, object?>[]? tags)
    {
        // Blank or whitespace names are dropped along with everything else when telemetry is off.
        if (!TelemetrySettings.IsTelemetryEnabled || string.IsNullOrWhiteSpace(activityName))
        {
            return;
        }

        // Shares the formatter with RecordSystemActivity; only the scope name in the first field
        // differs.
        var entry = FormatUserActivity(
            activityName,
            tags,
            "app.analytics");

        lock (_sync)
        {
            _entries.Add(entry);
            _currentIndex = _entries.Count - 1;
        }

        Changed?.Invoke();
    }

    public static void RecordSystemActivity(
        string activityName,
        KeyValuePair<string, object?>[]? tags)
    {
        if (!TelemetrySettings.IsTelemetryEnabled || string.IsNullOrWhiteSpace(activityName))
        {
            return;
        }

        var entry = FormatUserActivity(
            activityName,
            tags,
            "app.system");

        lock (_sync)
        {
            _entries.Add(entry);
            _currentIndex = _entries.Count - 1;
        }

        Changed?.Invoke();
    }

    public static void NavigatePrevious()
    {
        lock (_sync)
        {
            // The cursor stays at 0 on the first entry, and stays at -1 when the history is empty.
            if (_currentIndex > 0)
            {
                _currentIndex--;
            }
        }

        Changed?.Invoke();
    }

    public static void NavigateNext()
    {
        lock (_sync)
        {
            // With 3 entries and the cursor at 2, nothing moves. The >= 0 check keeps an empty
            // history at -1.
            if (_currentIndex >= 0 && _currentIndex < _entries.Count - 1)
            {
                _currentIndex++;
            }
        }

        Changed?.Invoke();
    }

    public static TelemetryDebugSnapshot GetSnapshot()
    {
        lock (_sync)
        {
            // An empty history shows "0/0", disables both directions and uses the default empty
            // tooltip.
            if (_entries.Count == 0 || _currentIndex < 0)
            {
                return new TelemetryDebugSnapshot(string.Empty, "0/0", false, false);
            }

            var entry = _entries[_currentIndex];
            // The position is 1-based: cursor 1 of 3 entries gives "2/3".
            return new TelemetryDebugSnapshot(
                entry.DisplayText,
                $"{_currentIndex + 1}/{_entries.Count}",
                _currentIndex > 0,
                _currentIndex < _entries.Count - 1,
                entry.ViewPropertiesTooltip);
        }
    }

    public static void Clear()
    {
        lock (_sync)
        {
            _entries.Clear();
            _currentIndex = -1;
        }

        Changed?.Invoke();
    }

    private static TelemetryDebugEntry FormatActivity(Activity activity)
    {
        // Tag values are turned into strings once. If TagObjects holds the same key twice, the
        // first one wins.
        var tags = activity.TagObjects
            .GroupBy(tag => tag.Key)
            .ToDictionary(group => group.Key, group => group.First().Value?.ToString());
        // Falls back to the app.environment tag when the activity has no source.
        var sourceScope = activity.Source?.Name ?? Get("app.environment");
        // DisplayName takes priority, and OperationName is used when it is empty.
        var activityName = string.IsNullOrEmpty(activity.DisplayName) ? activity.OperationName : activity.DisplayName;
        // Passing the activity lets the duration come from Activity.Duration when there is no
        // activity.duration_ms tag.
        var (line1, line2, line3) = BuildDisplayLines(Get, sourceScope, activityName, activity);

        return new TelemetryDebugEntry(
            string.Join(Environment.NewLine, new[] { line1, line2, line3 }),
            FormatViewPropertiesTooltip(Get, tags.Keys));

        // Keys that are absent yield an empty string, which JoinFields later shows as "-".
        string Get(string key)
        {
            return tags.TryGetValue(key, out var value) ? value! : string.Empty;
        }
    }

    private static TelemetryDebugEntry FormatUserActivity(
        string activityName,
        KeyValuePair<string, object?>[]? tags,
        string scopeName)
    {
        // Each lookup scans the array and the first match wins. A null array makes every lookup
        // empty, and so does a missing key, because the default pair has a null Value.
        var (line1, line2, line3) = BuildDisplayLines(
            key => tags?.FirstOrDefault(tag => tag.Key == key).Value?.ToString() ?? string.Empty,
            scopeName,
            activityName);

        // No Activity is passed, so the duration can come only from an activity.duration_ms tag.
        return new TelemetryDebugEntry(
            string.Join(Environment.NewLine, new[] { line1, line2, line3 }),
            FormatViewPropertiesTooltip(key => tags?.FirstOrDefault(tag => tag.Key == key).Value?.ToString() ?? string.Empty, tags?.Select(tag => tag.Key)));
    }

    /// <summary>
    /// Lists the static view.* keys plus any recorded view.* keys not among them, sorted ordinally,
    /// with one "key: value" line each. A recorded "view.custom" key therefore appears even though
    /// Keys.Properties lacks it. A null recordedKeys uses the static list, which is already sorted.
    /// </summary>
    internal static string FormatViewPropertiesTooltip(Func<string, string> tag, IEnumerable<string>? recordedKeys = null)
    {
        var keys = recordedKeys == null
            ? ViewPropertyKeys
            : ViewPropertyKeys
                .Union(recordedKeys.Where(key => key != null && key.StartsWith("view.", StringComparison.Ordinal)))
                .OrderBy(key => key, StringComparer.Ordinal)
                .ToArray();

        return string.Join(
            Environment.NewLine,
            keys.Select(key => $"{key}: {tag(key) ?? string.Empty}"));
    }

    /// <summary>
    /// Takes every public static field whose value is a string starting with "view.". Non-string
    /// values become null and are filtered out, and the rest is deduplicated and sorted ordinally.
    /// </summary>
    private static string[] GetViewPropertyKeys()
    {
        return typeof(Keys.Properties)
            .GetFields(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Static)
            .Select(field => field.GetValue(null) as string)
            .Where(key => key != null && key.StartsWith("view.", StringComparison.Ordinal))
            .Distinct(StringComparer.Ordinal)
            .OrderBy(key => key, StringComparer.Ordinal)
            .Select(key => key!)
            .ToArray();
    }

    private static (string Line1, string Line2, string Line3) BuildDisplayLines(
        Func<string, string> tag,
        string sourceScope,
        string activityName,
        Activity? activity = null)
    {
        // A non-blank game events count suppresses the search-result segment and takes its place.
        var gameEventsCount = tag("view.game.events.count");
        // The search segment applies when the area is a known search area or any result count is
        // present, but never together with a game events count.
        var showsSearchResultFields = ShouldShowSearchResultFields(
                tag("view.area"),
                tag("view.results.count"),
                tag("view.results.filtered.count"))
            && string.IsNullOrWhiteSpace(gameEventsCount);
        // When the search segment is shown, the duration moves there from the main segment, so it
        // appears only once.
        var activityDuration = showsSearchResultFields
            ? string.Empty
            : FormatActivityDuration(tag("activity.duration_ms"), activity);
        var (line1, line2) = BuildViewContextLines(tag, sourceScope);
        var line3Fields = new List<string>
        {
            tag("view.area"),
            activityName,
            tag("view.action.context")
        };

        // Unlike the other fields, the action count is added only when present, so it leaves no
        // "-" placeholder.
        var actionCount = tag("view.action.count");
        if (!string.IsNullOrWhiteSpace(actionCount))
        {
            line3Fields.Add(actionCount);
        }

        line3Fields.Add(tag("filter.action"));
        line3Fields.Add(activityDuration);
        // Always adds either "offline" or "online", so the main segment never ends in a
        // placeholder.
        line3Fields.Add(FormatAppOffline(tag("app.offline")));

        var line3Parts = new List<string>
        {
            JoinFields(line3Fields.ToArray())
        };

        if (showsSearchResultFields)
        {
            // For example, an empty player type, counts "10" and "4", and a 13ms duration give "-
            // - 10 - 4 - 13ms".
            line3Parts.Add(JoinFields(
                tag("view.search.player.type"),
                tag("view.results.count"),
                tag("view.results.filtered.count"),
                FormatActivityDuration(tag("activity.duration_ms"), activity)));
        }
        else if (!string.IsNullOrWhiteSpace(gameEventsCount))
        {
            line3Parts.Add(JoinFields(gameEventsCount));
        }

        // Segments are joined by " | ", and blank segments are left out.
        var line3 = string.Join(
            " | ",
            line3Parts.Where(part => !string.IsNullOrWhiteSpace(part)));

        return (line1, line2, line3);
    }

    private static string FormatActivityDuration(string activityDurationMs, Activity? activity = null)
    {
        // A parsable duration tag wins over the Activity's own Duration. F0 rounds, so 12.6 ms is
        // shown as "13ms".
        if (double.TryParse(activityDurationMs, out var durationMs))
        {
            return string.Create(
                CultureInfo.InvariantCulture,
                $"{durationMs:F0}ms");
        }

        // With no parsable tag and no Activity the result is empty, which JoinFields renders as
        // "-".
        return activity == null
            ? string.Empty
            : string.Create(
                CultureInfo.InvariantCulture,
                $"{activity.Duration.TotalMilliseconds:F0}ms");
    }

    /// <summary>
    /// These areas are a subset of the scoped search areas and are consulted only by
    /// ShouldShowSearchResultFields.
    /// </summary>
    private static bool ShouldShowMultiEntitySearchFields(string viewArea)
    {
        return viewArea
            is "MultiGame"
            or "Reports"
            or "MultiPractice";
    }

    private static bool ShouldShowSearchResultFields(
        string viewArea,
        string viewResultsCount,
        string viewFilteredResultsCount)
    {
        var showsMultiEntitySearchFields = ShouldShowMultiEntitySearchFields(viewArea);
        var showsScopedSearchFields = showsMultiEntitySearchFields || viewArea is
            "Games" or
            "Practice" or
            "Management.Teams" or
            "Management.Players" or
            "Transfer" or
            "Shared.Games" or
            "Shared.Practices";

        // Any non-blank results count or filtered count makes this true even for areas outside the
        // list.
        return (showsScopedSearchFields || !string.IsNullOrWhiteSpace(viewResultsCount))
            || !string.IsNullOrWhiteSpace(viewFilteredResultsCount);
    }

    private static (string Line1, string Line2) BuildViewContextLines(
        Func<string, string> tag,
        string sourceScope = null)
    {
        var teamMatchup = FormatTeamMatchup(
            tag("view.team.away.name"),
            tag("view.team.home.name"),
            tag("view.team.name"));

        // The two segments are joined with " | " without dropping blanks, so the pipe always
        // appears.
        var line1 = string.Join(" | ", new[]
        {
            JoinFields(
                sourceScope ?? tag("app.environment"),
                tag("user.id"),
                tag("user.team.name"),
                tag("user.league.name"),
                tag("user.sport.current")),
            JoinFields(
                tag("view.league.name"),
                teamMatchup,
                tag("view.player.name"),
                tag("view.scouting.type"))
        });

        var line2 = JoinFields(
            tag("view.league.name"),
            tag("view.season.name"),
            teamMatchup,
            tag("view.game.id"),
            tag("view.game.type"),
            tag("view.shared.status"),
            tag("view.game.isCreatedFromFile"),
            tag("view.game.isLinked"),
            tag("view.game.hasLabels"),
            tag("view.game.groups"),
            tag("view.game.pitchCom"));

        return (line1, line2);
    }

    /// <summary>
    /// Gives "Away @ Home" when both trimmed names are present, otherwise whichever one exists.
    /// When neither exists it falls back to the untrimmed third name, which JoinFields trims later.
    /// </summary>
    private static string FormatTeamMatchup(
        string? awayTeamName,
        string? homeTeamName,
        string? fallbackTeamName)
    {
        var awayTeam = awayTeamName?.Trim();
        var homeTeam = homeTeamName?.Trim();

        if (!string.IsNullOrWhiteSpace(awayTeam) && !string.IsNullOrWhiteSpace(homeTeam))
        {
            return awayTeam + " @ " + homeTeam;
        }

        if (!string.IsNullOrWhiteSpace(homeTeam))
        {
            return homeTeam;
        }

        if (!string.IsNullOrWhiteSpace(awayTeam))
        {
            return awayTeam;
        }

        return fallbackTeamName;
    }

    /// <summary>
    /// Blank values become "-", so each field keeps its position: ("a", null, " b ") gives "a - - -
    /// b".
    /// </summary>
    private static string JoinFields(params string?[] values)
    {
        return string.Join(" - ", values.Select(FormatFieldValue));
    }

    private static string FormatFieldValue(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? "-" : value.Trim();
    }

    private static string FormatAppOffline(string value)
    {
        // Only a case-insensitive "True" means offline; empty or any other text counts as online.
        return string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase)
            ? "offline"
            : "online";
    }
}

/// <summary>
/// The state handed to the debug view. PositionText is 1-based, and the tooltip defaults to empty.
/// </summary>
public readonly record struct TelemetryDebugSnapshot(
    string DisplayText,
    string PositionText,
    bool CanNavigatePrevious,
    bool CanNavigateNext,
    string ViewPropertiesTooltip = "");

/// <summary>
/// Holds strings formatted at record time, so a snapshot does no further formatting.
/// </summary>
internal readonly record struct TelemetryDebugEntry(
    string DisplayText,
    string ViewPropertiesTooltip);
