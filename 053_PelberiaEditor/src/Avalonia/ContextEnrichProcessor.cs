/*
 * Enriches each finished tracing activity with session and user-context tags, then turns it into a
 * structured log entry and, for most event names, a metric. OnEnd looks up the application and
 * user-context services from the dependency container until both are found, so tags that depend on
 * them are skipped until then. Every step runs inside TryWithLog, so a failure in one step is
 * written to the Serilog logger while the later steps and base.OnEnd still run. Activities whose
 * names begin with "data." are logged through the observability logger; all others go to the
 * analytics logger.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Security.Authentication;
using Microsoft.Extensions.Logging;
using OpenTelemetry;
using Serilog;
using Pelberia.Client.Telemetry;
using Pelberia.Client.Telemetry.Ext;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Pelberia.Editor.Avalonia;

public class ContextEnrichProcessor : BaseProcessor<Activity>
{
    /// <summary>
    /// Fallback tag value used whenever a source value along a null-conditional chain is null.
    /// </summary>
    private const string Unknown = "unknown";
    private readonly string _sessionId;
    private readonly ILogger _analyticsLogger;
    private readonly ILogger _observabilityLogger;
    /// <summary>
    /// Not readonly because OnEnd fills it lazily; it stays null while the container yields
    /// nothing, and the tags that depend on it are skipped.
    /// </summary>
    private IApplication _application;
    private IUserContext _userContext;
    /// <summary>
    /// Maps a scope collection to its branding label so that repeated lookups for an equal scope
    /// key skip the Contains scans; keys compare by the scope object's own Equals.
    /// </summary>
    private readonly ConcurrentDictionary<IEnumerable<string>, string> _brandingCache = new ConcurrentDictionary<IEnumerable<string>, string>();

    /// <summary>
    /// All three arguments are required and a null throws; OpenTelemetryHelper passes its
    /// per-process instance id as sessionId, so the session tag matches the resource's service
    /// instance id.
    /// </summary>
    public ContextEnrichProcessor(ILogger analyticsLogger, ILogger observabilityLogger, string sessionId)
    {
        _analyticsLogger = analyticsLogger ?? throw new ArgumentNullException(nameof(analyticsLogger));
        _observabilityLogger = observabilityLogger ?? throw new ArgumentNullException(nameof(observabilityLogger));
        _sessionId = sessionId ?? throw new ArgumentNullException(nameof(sessionId));
    }

    public override void OnEnd(Activity? activity)
    {
        TryWithLog(() =>
        {
            // ??= keeps a service once it resolves; if resolution yields null or throws, the field
            // stays null and is tried again on the next activity.
            _application ??= DependencyResolver.Container.GetService<IApplication>();
            _userContext ??= DependencyResolver.Container.GetService<IUserContext>();
        }, $"Failed to resolve dependencies for activity {activity?.OperationName}");

        if (activity != null)
        {
            // The session tag is gated on the application service, although only _sessionId is
            // written.
            if (_application != null)
            {
                TryWithLog(() =>
                {
                    activity.SetTag(Keys.Properties.SessionId, _sessionId);
                }, $"Failed to enrich activity with application properties for activity {activity.OperationName}");
            }

            if (_userContext != null)
            {
                TryWithLog(() =>
                {
                    // Every hop is null-conditional, so a missing user, team or sport yields
                    // "unknown" instead of throwing; for example, a user with no AssignedTeam gets
                    // "unknown" for the league, conference, division and team tags.
                    activity.SetTag(Keys.Properties.UserId, _userContext.Current?.UserId ?? Unknown);
                    activity.SetTag(Keys.Properties.UserTeamId, _userContext.Current?.TeamId ?? Unknown);
                    activity.SetTag(Keys.Properties.UserTeamLeagueId, _userContext.Current?.AssignedTeam?.League?.Id ?? Unknown);
                    activity.SetTag(Keys.Properties.UserSportLeague, _userContext.Current?.AssignedTeam?.League?.Name ?? Unknown);
                    activity.SetTag(Keys.Properties.UserTeamConferenceId, _userContext.Current?.AssignedTeam?.Conference?.Id ?? Unknown);
                    activity.SetTag(Keys.Properties.UserSportConference, _userContext.Current?.AssignedTeam?.Conference?.Name ?? Unknown);
                    activity.SetTag(Keys.Properties.UserTeamDivisionId, _userContext.Current?.AssignedTeam?.Division?.Id ?? Unknown);
                    activity.SetTag(Keys.Properties.UserSportDivision, _userContext.Current?.AssignedTeam?.Division?.Name ?? Unknown);
                    activity.SetTag(Keys.Properties.UserTeam, _userContext.Current?.AssignedTeam?.Name ?? Unknown);
                    activity.SetTag(Keys.Properties.UserSportId, _userContext.Current?.DefaultSport?.Id ?? Unknown);
                    // The sport name is lowercased; a null name falls back to "unknown".
                    activity.SetTag(Keys.Properties.UserSportCurrent, FormatCurrentSport(_userContext.Current?.DefaultSport?.Name) ?? Unknown);
                    activity.SetTag(Keys.Properties.UserBranding, GetBranding());
                }, $"Failed to enrich activity with user context properties for activity {activity.OperationName}");
            }

            // The metric and log steps run after enrichment, so the log sees the user tags set
            // above through TagObjects.
            TryWithLog(() =>
            {
                AddMetricForActivity(activity);
            }, $"Failed to add metric for activity {activity.OperationName}");

            TryWithLog(() =>
            {
                AddLogForActivity(activity);
            }, $"Failed to add log for activity {activity.OperationName}");
        }

        // Runs last and even for a null activity, so the base processor sees the fully enriched
        // activity.
        TryWithLog(() =>
        {
            base.OnEnd(activity);
        }, $"Failed to call base.OnEnd() for activity {activity?.OperationName}");
    }

    /// <summary>
    /// Builds one flat attribute map in three layers: fixed event fields, then activity tags, then
    /// event tags, and logs it with the activity name as the message.
    /// </summary>
    private void AddLogForActivity(Activity activity)
    {
        // Duration is rounded to whole milliseconds, for example 12.6 ms becomes 13.
        var activityAttributes = new Dictionary<string, object?>
        {
            [Keys.Properties.EventName] = activity.DisplayName,
            [Keys.Properties.EventStatusCode] = activity.Status.ToString(),
            [Keys.Properties.ActivityDurationMs] = (long)Math.Round(activity.Duration.TotalMilliseconds)
        };

        if (!string.IsNullOrEmpty(activity.StatusDescription))
            activityAttributes[Keys.Properties.EventStatusDescription] = activity.StatusDescription;

        // The indexer overwrites, so an activity tag whose key matches one of the fixed fields
        // replaces it; null tag values are dropped.
        foreach (var (key, value) in activity.TagObjects)
        {
            if (value != null)
                activityAttributes[key] = NormalizeAttributeValue(value);
        }

        foreach (var activityEvent in activity.Events)
        {
            foreach (var (key, value) in activityEvent.Tags)
            {
                // TryAdd keeps the first value, so activity tags and earlier events win over later
                // event tags with the same key.
                if (value != null)
                    activityAttributes.TryAdd(key, NormalizeAttributeValue(value));
            }
        }

        var logAttributes = activityAttributes.ToList();
        // Only Error status raises the level; Ok and Unset both log as Information.
        var logLevel = activity.Status == ActivityStatusCode.Error ? LogLevel.Error : LogLevel.Information;
        var logger = IsObservabilityEvent(activity.DisplayName) ? _observabilityLogger : _analyticsLogger;
        // The attribute list is the log state and the formatter ignores it and returns the display
        // name; the event id is 0 and takes the display name as its name.
        logger.Log(logLevel, new EventId(0, activity.DisplayName), logAttributes, null, (_, _) => activity.DisplayName);
    }

    /// <summary>
    /// Ordinal, case-sensitive prefix test; a null name counts as not observability.
    /// </summary>
    private static bool IsObservabilityEvent(string eventName) =>
        eventName != null && eventName.StartsWith("data.", StringComparison.Ordinal);

    /// <summary>
    /// Enum and Type values become their string names; other values pass through unchanged.
    /// </summary>
    private static object NormalizeAttributeValue(object value) =>
        value is Enum or Type ? value.ToString()! : value;

    private void AddMetricForActivity(Activity activity)
    {
        // The three app lifecycle events get a system-action metric with host details; any other
        // name not starting with "data." gets a user-action metric.
        if (activity.DisplayName == Keys.Activities.App.Start || activity.DisplayName == Keys.Activities.App.Login ||
            activity.DisplayName == Keys.Activities.App.Logout)
        {
            // A missing Description tag makes FirstOrDefault return a default pair with a null
            // Value, so the description argument is null and omitted.
            AddSystemActionMetric(activity.DisplayName, activity.Status,
                activity.TagObjects.FirstOrDefault(t => t.Key == Keys.Properties.Description).Value?.ToString());
        }
        else if (!activity.DisplayName.StartsWith("data.", StringComparison.Ordinal))
        {
            AddUserActionMetric(activity.DisplayName, activity.Status,
                activity.TagObjects.FirstOrDefault(t => t.Key == Keys.Properties.Description).Value?.ToString(),
                activity.TagObjects.FirstOrDefault(t => t.Key == Keys.Properties.Feature).Value?.ToString());
        }
    }

    /// <summary>
    /// Builds the system-action tag set: event name and status, optional description, host tags
    /// only once the application service is resolved, then user tags.
    /// </summary>
    private void AddSystemActionMetric(string activityName, ActivityStatusCode activityStatusCode, string? activityDescription = null)
    {
        var tagObjects = new List<KeyValuePair<string, object?>>
        {
            TagOf(Keys.Properties.EventName, activityName),
            TagOf(Keys.Properties.EventStatusCode, activityStatusCode),
        };

        if (activityDescription != null)
            tagObjects.Add(TagOf(Keys.Properties.EventDescription, activityDescription));

        if (_application != null)
        {
            tagObjects.Add(TagOf(Keys.Properties.SessionId, _sessionId));
            tagObjects.Add(TagOf(Keys.Properties.HostScreenResolution, _application.SystemInfo.ScreenResolution));
            tagObjects.Add(TagOf(Keys.Properties.HostScreenRenderScale, _application.SystemInfo.RenderScale));
            // The update URL comes from app settings, lowercased, or "unknown" when the setting is
            // missing.
            tagObjects.Add(TagOf(Keys.Properties.HostUpdateUrl, GetUpdateUrl()));
            tagObjects.Add(TagOf(Keys.Properties.HostInstallType, _application.InstallType ?? Unknown));
        }


        if (_userContext != null)
        {
            // As in the activity enrichment, a null Current gives "unknown" values; any other
            // exception is caught by the TryWithLog around the metric step and the metric is
            // not recorded.
            tagObjects.Add(TagOf(Keys.Properties.UserId, _userContext.Current?.UserId ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamId, _userContext.Current?.TeamId ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamLeagueId, _userContext.Current?.AssignedTeam?.League?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportLeague, _userContext.Current?.AssignedTeam?.League?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamConferenceId, _userContext.Current?.AssignedTeam?.Conference?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportConference, _userContext.Current?.AssignedTeam?.Conference?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamDivisionId, _userContext.Current?.AssignedTeam?.Division?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportDivision, _userContext.Current?.AssignedTeam?.Division?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeam, _userContext.Current?.AssignedTeam?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportId, _userContext.Current?.DefaultSport?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportCurrent, FormatCurrentSport(_userContext.Current?.DefaultSport?.Name)));
            tagObjects.Add(TagOf(Keys.Properties.UserBranding, GetBranding()));
        }

        // The spread copies the list into an array for the meter call.
        OpenTelemetryClient.Instance.Meter.AddSystemAction([.. tagObjects]);
    }

    /// <summary>
    /// Same tag layout as the system-action metric but with an optional feature tag and no session
    /// or host tags.
    /// </summary>
    private void AddUserActionMetric(string activityName, ActivityStatusCode activityStatusCode, string? activityDescription = null, string? activityFeature = null)
    {
        var tagObjects = new List<KeyValuePair<string, object?>>
        {
            TagOf(Keys.Properties.EventName, activityName),
            TagOf(Keys.Properties.EventStatusCode, activityStatusCode),
        };

        if (activityDescription != null)
            tagObjects.Add(TagOf(Keys.Properties.EventDescription, activityDescription));

        if (activityFeature != null)
            tagObjects.Add(TagOf(Keys.Properties.EventFeature, activityFeature));

        if (_userContext != null)
        {
            tagObjects.Add(TagOf(Keys.Properties.UserId, _userContext.Current?.UserId ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamId, _userContext.Current?.TeamId ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamLeagueId, _userContext.Current?.AssignedTeam?.League?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportLeague, _userContext.Current?.AssignedTeam?.League?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamConferenceId, _userContext.Current?.AssignedTeam?.Conference?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportConference, _userContext.Current?.AssignedTeam?.Conference?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeamDivisionId, _userContext.Current?.AssignedTeam?.Division?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportDivision, _userContext.Current?.AssignedTeam?.Division?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserTeam, _userContext.Current?.AssignedTeam?.Name ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportId, _userContext.Current?.DefaultSport?.Id ?? Unknown));
            tagObjects.Add(TagOf(Keys.Properties.UserSportCurrent, FormatCurrentSport(_userContext.Current?.DefaultSport?.Name)));
            tagObjects.Add(TagOf(Keys.Properties.UserBranding, GetBranding()));
        }

        OpenTelemetryClient.Instance.Meter.AddUserAction([.. tagObjects]);
    }

    private static KeyValuePair<string, object?> TagOf(string key, object? value) => new (key, value);

    private static string? FormatCurrentSport(string? sportName) => sportName?.ToLowerInvariant();

    /// <summary>
    /// A missing setting gives "unknown" before lowercasing.
    /// </summary>
    private static string GetUpdateUrl() => (ConfigurationManager.AppSettings["AppConfig.UpdateUrl"] ?? Unknown).ToLowerInvariant();

    /// <summary>
    /// Called only after _userContext is known non-null; a null Current or Scope returns "unknown"
    /// without touching the cache.
    /// </summary>
    private string GetBranding()
    {
        var scope = _userContext.Current?.Scope;
        if (scope == null)
            return Unknown;

        return _brandingCache.GetOrAdd(scope, (scope) =>
        {
            // Checks go from most to least specific with exact string matches: a scope holding
            // both branding_editormax and branding_editormaxplus maps to "maxplus", and one
            // holding none of the three maps to "regular".
            return scope.Contains(Branding.MaxTrial)
                ? "max_trial" :
                scope.Contains(Branding.MaxPlus)
                    ? "maxplus"
                    : scope.Contains(Branding.Max)
                        ? "max" : "regular";
        });
    }

    /// <summary>
    /// Swallows any exception from the action and logs it with the given context text, so one
    /// failing step cannot stop OnEnd.
    /// </summary>
    private static void TryWithLog(Action action, string context)
    {
        try
        {
            action.Invoke();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Critical problem in ContextEnrichProcessor, message: {Message}", context);
        }
    }

    /// <summary>
    /// Scope entry strings that GetBranding matches against the user's scope.
    /// </summary>
    internal static class Branding
    {
        internal static readonly string Regular = "branding_editor";
        internal static readonly string Max = "branding_editormax";
        internal static readonly string MaxPlus = "branding_editormaxplus";
        internal static readonly string MaxTrial = "branding_editormax_trial";
    }
}
