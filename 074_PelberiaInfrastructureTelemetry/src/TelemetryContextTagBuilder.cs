/*
 * Builds the context tags that go out with traces and logs: app, OS, host and disk details, the
 * signed-in user, and the current view. The values come from provider interfaces or from a
 * TelemetryViewContextSnapshot. Three targets are served: Activity tags written with SetTag,
 * OpenTelemetry LogRecord attributes replaced on the record, and key/value arrays returned to
 * callers that emit their own entries. Each helper has its own write rule: overwrite (SetTag,
 * SetOrAddTag), fill only when the key is absent (SetActivityTagIfNotSet, MergeTagIfMissing),
 * append blindly, or overlay from an activity. Which value survives for a key therefore depends on
 * which helpers run and in what order. A missing value is either skipped or replaced by Unknown,
 * depending on the helper.
 */
using System.Diagnostics;

using OpenTelemetry;
using OpenTelemetry.Logs;

namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// No fields hold state between calls; every member works only on its arguments and on the
/// TelemetryContextProviders statics that it reads at call time.
/// </summary>
internal static class TelemetryContextTagBuilder
{
    /// <summary>
    /// Fallback text for absent values. The `?? Unknown` sites only replace null, while
    /// ResolveUnknown also replaces empty and whitespace strings. For example, an AppVersion of ""
    /// becomes "" in EnrichActivity but "unknown" in AddAppTags.
    /// </summary>
    internal const string Unknown = "unknown";

    /// <summary>
    /// Writes app, OS, host, disk, user and view tags onto a live activity. App and user tags use
    /// SetTag and overwrite earlier values. View tags are written last and only fill keys the
    /// activity does not yet have. A null provider skips its whole group instead of writing Unknown
    /// placeholders.
    /// </summary>
    internal static void EnrichActivity(
        Activity activity,
        IAppContextProvider? appContextProvider,
        IUserContextProvider? userContextProvider,
        IViewContextProvider? viewContextProvider = null)
    {
        // The parameter is declared non-nullable, but a null activity still returns quietly here
        // instead of throwing on the first SetTag.
        if (activity is null)
        {
            return;
        }

        if (appContextProvider is not null)
        {
            // The OS and host values go through ResolveUnknown, so blank strings become "unknown".
            // The app.* values below only fall back on null.
            AddOsAndHostActivityTags(activity, appContextProvider);
            activity.SetTag("app.version", appContextProvider.AppVersion ?? Unknown);
            activity.SetTag("app.environment", appContextProvider.AppEnvironment ?? Unknown);
            activity.SetTag("app.machine_id", appContextProvider.AppMachineId ?? Unknown);
            activity.SetTag("app.install_type", appContextProvider.AppInstallType ?? Unknown);
            activity.SetTag("app.screen.resolution", appContextProvider.AppScreenResolution ?? Unknown);
            activity.SetTag("app.screen.render_scale", appContextProvider.AppScreenRenderScale ?? Unknown);
            // The activity always gets "true" or "false" here. It never gets "unknown", even when
            // the provider reports nothing.
            activity.SetTag("app.offline", ResolveAppOffline(appContextProvider.AppOffline));
            // Disk tags are only set when non-blank, so an activity may lack them entirely. The
            // list-based paths write "unknown" for the same keys instead.
            SetSystemDiskActivityTags(activity, appContextProvider);
        }

        // Every user key is written when a provider exists; a null field becomes "unknown", but an
        // empty string is written as is.
        if (userContextProvider is not null)
        {
            activity.SetTag("user.id", userContextProvider.UserId ?? Unknown);
            activity.SetTag("user.league.name", userContextProvider.UserLeagueName ?? Unknown);
            activity.SetTag("user.league.id", userContextProvider.UserLeagueId ?? Unknown);
            activity.SetTag("user.conference.name", userContextProvider.UserConferenceName ?? Unknown);
            activity.SetTag("user.conference.id", userContextProvider.UserConferenceId ?? Unknown);
            activity.SetTag("user.division.name", userContextProvider.UserDivisionName ?? Unknown);
            activity.SetTag("user.division.id", userContextProvider.UserDivisionId ?? Unknown);
            activity.SetTag("user.team.name", userContextProvider.UserTeamName ?? Unknown);
            activity.SetTag("user.team.id", userContextProvider.UserTeamId ?? Unknown);
            activity.SetTag("user.sport.default", userContextProvider.UserSportDefault ?? Unknown);
            activity.SetTag("user.sport.current", userContextProvider.UserSportCurrent ?? Unknown);
        }

        // Runs after any ApplyViewContext call on the same activity has had its chance.
        // SetActivityTagIfNotSet never replaces an existing key, so snapshot values put there
        // earlier win over the live provider.
        SetViewActivityTags(activity, viewContextProvider);
    }

    /// <summary>
    /// Copies a frozen view snapshot onto an activity. A missing activity or snapshot makes this a
    /// no-op.
    /// </summary>
    internal static void ApplyViewContext(Activity? activity, TelemetryViewContextSnapshot? snapshot)
    {
        if (activity is null || snapshot is null)
        {
            return;
        }

        // Adapts activity.SetTag to the delegate shape shared with other setters. This path
        // overwrites any existing tag with the same key, but blank snapshot fields are skipped and
        // never clear a tag.
        ApplyViewContextSnapshot(
            (key, value) => activity.SetTag(key, value),
            snapshot);
    }

    /// <summary>
    /// Produces the tag array for an analytics log entry. The list holds the action context, an
    /// optional action count, every non-blank snapshot field, and a fallback view.area. It adds no
    /// app or user context; MergeAnalyticsContextTags adds those.
    /// </summary>
    internal static KeyValuePair<string, object?>[] BuildAnalyticsLogTags(
        TelemetryViewContextSnapshot? snapshot,
        string actionContext,
        string? viewAreaOverride = null,
        string? actionCount = null)
    {
        var tags = new List<KeyValuePair<string, object?>>();

        // Blank or null action context and count are left out rather than written as empty tags.
        AddTagIfSet(tags, "view.action.context", actionContext);
        AddTagIfSet(tags, "view.action.count", actionCount);
        AddViewContextTags(tags, snapshot);

        // The override only applies when the snapshot had no usable area, so view.area appears at
        // most once. For example, a null snapshot with override "Home" and context "open" yields
        // [view.action.context=open, view.area=Home].
        if (string.IsNullOrWhiteSpace(snapshot?.ViewArea))
        {
            AddTagIfSet(tags, "view.area", viewAreaOverride);
        }

        return tags.ToArray();
    }

    /// <summary>
    /// Completes a caller's analytics tags with global context. The input array is copied, so the
    /// caller's array is never modified, and a null input starts from an empty list.
    /// </summary>
    internal static KeyValuePair<string, object?>[] MergeAnalyticsContextTags(
        KeyValuePair<string, object?>[]? tags)
    {
        var mergedTags = tags?.ToList() ?? [];

        // User and view values only fill keys the caller did not supply and skip blank provider
        // values, so tags set by the caller take precedence.
        AddUserTagsWhenKnown(mergedTags, TelemetryContextProviders.User);
        AddViewTagsWhenKnown(mergedTags, TelemetryContextProviders.View);
        // App, OS, host and disk keys use SetOrAddTag, so provider values replace any the caller
        // passed for those keys. With no app provider they become "unknown".
        AddAppTags(mergedTags, TelemetryContextProviders.App);
        AddAppOfflineTagWhenKnown(mergedTags, TelemetryContextProviders.App);

        return mergedTags.ToArray();
    }

    /// <summary>
    /// Same merge as the analytics variant, but without the separate offline step. App keys never
    /// overlap user or view keys, so the order here only decides where new entries sit in the
    /// array.
    /// </summary>
    internal static KeyValuePair<string, object?>[] MergeSystemContextTags(
        KeyValuePair<string, object?>[]? tags)
    {
        var mergedTags = tags?.ToList() ?? [];

        AddAppTags(mergedTags, TelemetryContextProviders.App);
        AddUserTagsWhenKnown(mergedTags, TelemetryContextProviders.User);
        AddViewTagsWhenKnown(mergedTags, TelemetryContextProviders.View);

        return mergedTags.ToArray();
    }

    /// <summary>
    /// Tags for a system lifecycle log entry: the duration first, then the two disk keys. The disk
    /// keys are always present, holding "unknown" when no app provider is registered or a value is
    /// blank.
    /// </summary>
    internal static KeyValuePair<string, object?>[] BuildSystemLifecycleLogTags(double durationMs)
    {
        var tags = new List<KeyValuePair<string, object?>>
        {
            TagOf("activity.duration_ms", durationMs)
        };
        AddRequiredSystemDiskTags(tags, TelemetryContextProviders.App);

        return tags.ToArray();
    }

    /// <summary>
    /// Returns a copy of the tags in which activity.duration_ms appears exactly once, at the end.
    /// Every earlier entry with that key is dropped. For example, [a=1, activity.duration_ms=5]
    /// with a null duration gives [a=1, activity.duration_ms=0].
    /// </summary>
    internal static KeyValuePair<string, object?>[] WithActivityDurationMs(
        KeyValuePair<string, object?>[]? tags,
        TelemetryViewContextSnapshot? snapshot,
        double? durationMs)
    {
        var analyticsTags = tags
            ?.Where(tag => tag.Key != "activity.duration_ms")
            .ToList() ?? [];

        analyticsTags.Add(TagOf(
            "activity.duration_ms",
            ResolveActivityDurationMs(durationMs)));

        return analyticsTags.ToArray();
    }

    /// <summary>
    /// A missing duration is reported as 0 so the key always carries a double, never null.
    /// </summary>
    internal static double ResolveActivityDurationMs(double? durationMs)
    {
        return durationMs ?? 0;
    }

    /// <summary>
    /// Decides whether the snapshot describes a scouting screen. Either a non-blank results count
    /// is enough, or an expression is present while the area is one of two exact names.
    /// </summary>
    internal static bool HasScoutingContext(TelemetryViewContextSnapshot? snapshot)
    {
        if (snapshot is null)
        {
            return false;
        }

        if (!string.IsNullOrWhiteSpace(snapshot.ViewResultsCount))
        {
            return true;
        }

        // The area match is exact and case-sensitive. An area of "SingleGame" with expression "x"
        // counts, while "singlegame", or a blank expression, does not.
        return !string.IsNullOrWhiteSpace(snapshot.ViewExpression) &&
            snapshot.ViewArea is "SingleGame" or "SinglePractice";
    }

    /// <summary>
    /// Gives the scouting type to report, or null when it should be omitted. A null result makes
    /// the SetTagIfSet and AddTagIfSet callers leave view.scouting.type out.
    /// </summary>
    internal static string? ResolveScoutingTypeForTelemetry(TelemetryViewContextSnapshot? snapshot)
    {
        // The null-forgiving operator holds because HasScoutingContext returns false for a null
        // snapshot, which short-circuits before the dereference.
        if (!HasScoutingContext(snapshot) || string.IsNullOrWhiteSpace(snapshot!.ViewScoutingType))
        {
            return null;
        }

        // "None" is matched ordinally, so "none" or "NONE" would still be reported as a type.
        if (string.Equals(snapshot.ViewScoutingType, "None", StringComparison.Ordinal))
        {
            return null;
        }

        return snapshot.ViewScoutingType;
    }

    /// <summary>
    /// Pushes every non-blank snapshot field through the given setter in a fixed key order. It
    /// mirrors AddViewContextTags key for key, so a key added to one list must also be added to the
    /// other to keep activities and analytics logs aligned. The snapshot lists include conference,
    /// division, details and per-event keys that the provider-based view helpers do not write.
    /// </summary>
    private static void ApplyViewContextSnapshot(
        Action<string, string> setTag,
        TelemetryViewContextSnapshot snapshot)
    {
        SetTagIfSet(setTag, "view.area", snapshot.ViewArea);
        SetTagIfSet(setTag, "view.details", snapshot.ViewDetails);
        // Uses the filtered scouting type rather than the raw field, so outside a scouting context
        // this key is absent even when the snapshot holds a type.
        SetTagIfSet(setTag, "view.scouting.type", ResolveScoutingTypeForTelemetry(snapshot));
        SetTagIfSet(setTag, "view.expression", snapshot.ViewExpression);
        SetTagIfSet(setTag, "view.data.source", snapshot.ViewDataSource);
        SetTagIfSet(setTag, "view.league.name", snapshot.ViewLeagueName);
        SetTagIfSet(setTag, "view.league.id", snapshot.ViewLeagueId);
        SetTagIfSet(setTag, "view.conference.name", snapshot.ViewConferenceName);
        SetTagIfSet(setTag, "view.conference.id", snapshot.ViewConferenceId);
        SetTagIfSet(setTag, "view.division.name", snapshot.ViewDivisionName);
        SetTagIfSet(setTag, "view.division.id", snapshot.ViewDivisionId);
        SetTagIfSet(setTag, "view.season.name", snapshot.ViewSeasonName);
        SetTagIfSet(setTag, "view.season.id", snapshot.ViewSeasonId);
        SetTagIfSet(setTag, "view.team.name", snapshot.ViewTeamName);
        SetTagIfSet(setTag, "view.team.id", snapshot.ViewTeamId);
        SetTagIfSet(setTag, "view.team.home.name", snapshot.ViewTeamHomeName);
        SetTagIfSet(setTag, "view.team.home.id", snapshot.ViewTeamHomeId);
        SetTagIfSet(setTag, "view.team.away.name", snapshot.ViewTeamAwayName);
        SetTagIfSet(setTag, "view.team.away.id", snapshot.ViewTeamAwayId);
        SetTagIfSet(setTag, "view.shared.status", snapshot.ViewSharedStatus);
        SetTagIfSet(setTag, "view.game.id", snapshot.ViewGameId);
        SetTagIfSet(setTag, "view.game.type", snapshot.ViewGameType);
        SetTagIfSet(setTag, "view.game.isCreatedFromFile", snapshot.ViewGameIsCreatedFromFile);
        SetTagIfSet(setTag, "view.game.events.count", snapshot.ViewGameEventsCount);
        SetTagIfSet(setTag, "view.game.pitchCom", snapshot.ViewGamePitchCom);
        SetTagIfSet(setTag, "view.game.hasLabels", snapshot.ViewGameHasLabels);
        SetTagIfSet(setTag, "view.game.groups", snapshot.ViewGameGroups);
        SetTagIfSet(setTag, "view.game.isLinked", snapshot.ViewGameIsLinked);
        SetTagIfSet(setTag, "view.game.event.isNew", snapshot.ViewGameEventIsNew);
        SetTagIfSet(setTag, "view.game.event.hasVideo", snapshot.ViewGameEventHasVideo);
        SetTagIfSet(
            setTag,
            "view.game.event.isAutomaticallyCreated",
            snapshot.ViewGameEventIsAutomaticallyCreated);
        SetTagIfSet(setTag, "view.game.event.hasPitchResult", snapshot.ViewGameEventHasPitchResult);
        SetTagIfSet(setTag, "view.game.event.hasBipResult", snapshot.ViewGameEventHasBipResult);
        SetTagIfSet(setTag, "view.game.event.hasPitchType", snapshot.ViewGameEventHasPitchType);
        SetTagIfSet(setTag, "view.game.event.hasPitchLocation", snapshot.ViewGameEventHasPitchLocation);
        SetTagIfSet(setTag, "view.game.event.hasPitchSpeed", snapshot.ViewGameEventHasPitchSpeed);
        SetTagIfSet(setTag, "view.game.event.hasPickOff", snapshot.ViewGameEventHasPickOff);
        SetTagIfSet(setTag, "view.game.event.hasBaseRunnerData", snapshot.ViewGameEventHasBaseRunnerData);
        SetTagIfSet(setTag, "view.game.event.hasFielders", snapshot.ViewGameEventHasFielders);
        SetTagIfSet(setTag, "view.game.event.hasLandingLocation", snapshot.ViewGameEventHasLandingLocation);
        SetTagIfSet(setTag, "view.game.event.hasBipType", snapshot.ViewGameEventHasBipType);
        SetTagIfSet(setTag, "view.game.event.hasHitQuality", snapshot.ViewGameEventHasHitQuality);
        SetTagIfSet(setTag, "view.game.event.hasFlag", snapshot.ViewGameEventHasFlag);
        SetTagIfSet(setTag, "view.game.event.hasSwingResult", snapshot.ViewGameEventHasSwingResult);
        SetTagIfSet(setTag, "view.game.event.hasIntendedPitchZone", snapshot.ViewGameEventHasIntendedPitchZone);
        SetTagIfSet(setTag, "view.game.event.hasPitchExecution", snapshot.ViewGameEventHasPitchExecution);
        SetTagIfSet(setTag, "view.player.name", snapshot.ViewPlayerName);
        SetTagIfSet(setTag, "view.player.id", snapshot.ViewPlayerId);
        SetTagIfSet(setTag, "view.video.asset.type", snapshot.ViewVideoAssetType);
        SetTagIfSet(setTag, "view.video.preroll", snapshot.ViewVideoPreroll);
        SetTagIfSet(setTag, "view.video.angle.count", snapshot.ViewVideoAngleCount);
        SetTagIfSet(setTag, "view.selected.angles", snapshot.ViewSelectedAngles);
        SetTagIfSet(setTag, "view.search.player.type", snapshot.ViewSearchPlayerType);
        SetTagIfSet(setTag, "view.results.count", snapshot.ViewResultsCount);
        SetTagIfSet(setTag, "view.results.filtered.count", snapshot.ViewFilteredResultsCount);
    }

    /// <summary>
    /// Appends snapshot view fields to a tag list with the same keys, order and blank-skipping as
    /// ApplyViewContextSnapshot. It appends without checking existing keys, so callers start it on
    /// a list that does not already hold view tags.
    /// </summary>
    private static void AddViewContextTags(
        List<KeyValuePair<string, object?>> tags,
        TelemetryViewContextSnapshot? snapshot)
    {
        if (snapshot is null)
        {
            return;
        }

        AddTagIfSet(tags, "view.area", snapshot.ViewArea);
        AddTagIfSet(tags, "view.details", snapshot.ViewDetails);
        AddTagIfSet(tags, "view.scouting.type", ResolveScoutingTypeForTelemetry(snapshot));
        AddTagIfSet(tags, "view.expression", snapshot.ViewExpression);
        AddTagIfSet(tags, "view.data.source", snapshot.ViewDataSource);
        AddTagIfSet(tags, "view.league.name", snapshot.ViewLeagueName);
        AddTagIfSet(tags, "view.league.id", snapshot.ViewLeagueId);
        AddTagIfSet(tags, "view.conference.name", snapshot.ViewConferenceName);
        AddTagIfSet(tags, "view.conference.id", snapshot.ViewConferenceId);
        AddTagIfSet(tags, "view.division.name", snapshot.ViewDivisionName);
        AddTagIfSet(tags, "view.division.id", snapshot.ViewDivisionId);
        AddTagIfSet(tags, "view.season.name", snapshot.ViewSeasonName);
        AddTagIfSet(tags, "view.season.id", snapshot.ViewSeasonId);
        AddTagIfSet(tags, "view.team.name", snapshot.ViewTeamName);
        AddTagIfSet(tags, "view.team.id", snapshot.ViewTeamId);
        AddTagIfSet(tags, "view.team.home.name", snapshot.ViewTeamHomeName);
        AddTagIfSet(tags, "view.team.home.id", snapshot.ViewTeamHomeId);
        AddTagIfSet(tags, "view.team.away.name", snapshot.ViewTeamAwayName);
        AddTagIfSet(tags, "view.team.away.id", snapshot.ViewTeamAwayId);
        AddTagIfSet(tags, "view.shared.status", snapshot.ViewSharedStatus);
        AddTagIfSet(tags, "view.game.id", snapshot.ViewGameId);
        AddTagIfSet(tags, "view.game.type", snapshot.ViewGameType);
        AddTagIfSet(tags, "view.game.isCreatedFromFile", snapshot.ViewGameIsCreatedFromFile);
        AddTagIfSet(tags, "view.game.events.count", snapshot.ViewGameEventsCount);
        AddTagIfSet(tags, "view.game.pitchCom", snapshot.ViewGamePitchCom);
        AddTagIfSet(tags, "view.game.hasLabels", snapshot.ViewGameHasLabels);
        AddTagIfSet(tags, "view.game.groups", snapshot.ViewGameGroups);
        AddTagIfSet(tags, "view.game.isLinked", snapshot.ViewGameIsLinked);
        AddTagIfSet(tags, "view.game.event.isNew", snapshot.ViewGameEventIsNew);
        AddTagIfSet(tags, "view.game.event.hasVideo", snapshot.ViewGameEventHasVideo);
        AddTagIfSet(
            tags,
            "view.game.event.isAutomaticallyCreated",
            snapshot.ViewGameEventIsAutomaticallyCreated);
        AddTagIfSet(tags, "view.game.event.hasPitchResult", snapshot.ViewGameEventHasPitchResult);
        AddTagIfSet(tags, "view.game.event.hasBipResult", snapshot.ViewGameEventHasBipResult);
        AddTagIfSet(tags, "view.game.event.hasPitchType", snapshot.ViewGameEventHasPitchType);
        AddTagIfSet(tags, "view.game.event.hasPitchLocation", snapshot.ViewGameEventHasPitchLocation);
        AddTagIfSet(tags, "view.game.event.hasPitchSpeed", snapshot.ViewGameEventHasPitchSpeed);
        AddTagIfSet(tags, "view.game.event.hasPickOff", snapshot.ViewGameEventHasPickOff);
        AddTagIfSet(tags, "view.game.event.hasBaseRunnerData", snapshot.ViewGameEventHasBaseRunnerData);
        AddTagIfSet(tags, "view.game.event.hasFielders", snapshot.ViewGameEventHasFielders);
        AddTagIfSet(tags, "view.game.event.hasLandingLocation", snapshot.ViewGameEventHasLandingLocation);
        AddTagIfSet(tags, "view.game.event.hasBipType", snapshot.ViewGameEventHasBipType);
        AddTagIfSet(tags, "view.game.event.hasHitQuality", snapshot.ViewGameEventHasHitQuality);
        AddTagIfSet(tags, "view.game.event.hasFlag", snapshot.ViewGameEventHasFlag);
        AddTagIfSet(tags, "view.game.event.hasSwingResult", snapshot.ViewGameEventHasSwingResult);
        AddTagIfSet(tags, "view.game.event.hasIntendedPitchZone", snapshot.ViewGameEventHasIntendedPitchZone);
        AddTagIfSet(tags, "view.game.event.hasPitchExecution", snapshot.ViewGameEventHasPitchExecution);
        AddTagIfSet(tags, "view.player.name", snapshot.ViewPlayerName);
        AddTagIfSet(tags, "view.player.id", snapshot.ViewPlayerId);
        AddTagIfSet(tags, "view.video.asset.type", snapshot.ViewVideoAssetType);
        AddTagIfSet(tags, "view.video.preroll", snapshot.ViewVideoPreroll);
        AddTagIfSet(tags, "view.video.angle.count", snapshot.ViewVideoAngleCount);
        AddTagIfSet(tags, "view.selected.angles", snapshot.ViewSelectedAngles);
        AddTagIfSet(tags, "view.search.player.type", snapshot.ViewSearchPlayerType);
        AddTagIfSet(tags, "view.results.count", snapshot.ViewResultsCount);
        AddTagIfSet(tags, "view.results.filtered.count", snapshot.ViewFilteredResultsCount);
    }

    /// <summary>
    /// Skips null, empty and whitespace values, so the setter only ever receives real text.
    /// </summary>
    private static void SetTagIfSet(Action<string, string> setTag, string key, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            setTag(key, value);
        }
    }

    /// <summary>
    /// Adds context to a log record just before export. Records in the "app.analytics" category get
    /// merge semantics with Unknown placeholders and a guaranteed duration. All other categories
    /// get plain appends. Either way the record's Attributes are replaced by a new list built from
    /// the working copy.
    /// </summary>
    internal static void EnrichLogRecord(
        LogRecord? logRecord,
        IAppContextProvider? appContextProvider,
        IUserContextProvider? userContextProvider,
        IViewContextProvider? viewContextProvider = null)
    {
        if (logRecord is null)
        {
            return;
        }

        // Works on a copy of the existing attributes; a record with no attributes starts from an
        // empty list.
        var attributes = logRecord.Attributes?
            .Select(attribute => new KeyValuePair<string, object?>(attribute.Key, attribute.Value))
            .ToList() ?? [];

        // The category name is compared ordinally and case-sensitively, so only this exact string
        // takes the analytics branch.
        if (string.Equals(logRecord.CategoryName, "app.analytics", StringComparison.Ordinal))
        {
            // App keys are overwritten from the provider, or set to "unknown" without one. User
            // and view keys only fill gaps left by the code that logged the entry.
            AddAppTags(attributes, appContextProvider);
            AddAppOfflineAttributeWhenKnown(attributes, appContextProvider);
            AddUserTagsWhenKnown(attributes, userContextProvider);
            AddViewTagsWhenKnown(attributes, viewContextProvider);
            // Adds a duration of 0 only if the logging call did not supply one, so analytics
            // records always carry this key.
            EnsureActivityDurationMs(attributes);
            logRecord.Attributes = attributes
                .Select(attribute => new KeyValuePair<string, object?>(attribute.Key, attribute.Value))
                .ToList();
            return;
        }

        // Non-analytics records append app, user and view attributes without looking for keys
        // already present. A null provider contributes nothing here, whereas the analytics branch
        // writes Unknown placeholders for app keys.
        AddAppAttributes(attributes, appContextProvider);
        AddUserAttributes(attributes, userContextProvider);
        AddViewAttributes(attributes, viewContextProvider);

        logRecord.Attributes = attributes
            .Select(kvp => new KeyValuePair<string, object?>(kvp.Key, kvp.Value))
            .ToList();
    }

    /// <summary>
    /// Sets every app, OS, host, offline and disk key on the list, replacing an existing entry in
    /// place or appending a new one. After this call each of these keys is present with a value
    /// that is never blank.
    /// </summary>
    internal static void AddAppTags(
        List<KeyValuePair<string, object?>> tags,
        IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            SetOrAddTag(tags, "app.version", Unknown);
            SetOrAddTag(tags, "os.type", Unknown);
            SetOrAddTag(tags, "os.name", Unknown);
            SetOrAddTag(tags, "os.version", Unknown);
            SetOrAddTag(tags, "host.arch", Unknown);
            SetOrAddTag(tags, "app.environment", Unknown);
            SetOrAddTag(tags, "app.machine_id", Unknown);
            SetOrAddTag(tags, "app.install_type", Unknown);
            SetOrAddTag(tags, "app.screen.resolution", Unknown);
            SetOrAddTag(tags, "app.screen.render_scale", Unknown);
            // Without a provider, app.offline becomes "unknown". With a provider,
            // ResolveAppOffline only ever produces "true" or "false".
            SetOrAddTag(tags, "app.offline", Unknown);
            AddRequiredSystemDiskTags(tags, null);
            return;
        }

        // Blank provider values are turned into "unknown" so downstream filters never see empty
        // strings for these keys.
        SetOrAddTag(tags, "app.version", ResolveUnknown(appContextProvider.AppVersion));
        SetOrAddTag(tags, "os.type", ResolveUnknown(appContextProvider.OsType));
        SetOrAddTag(tags, "os.name", ResolveUnknown(appContextProvider.OsName));
        SetOrAddTag(tags, "os.version", ResolveUnknown(appContextProvider.OsVersion));
        SetOrAddTag(tags, "host.arch", ResolveUnknown(appContextProvider.HostArch));
        SetOrAddTag(tags, "app.environment", ResolveUnknown(appContextProvider.AppEnvironment));
        SetOrAddTag(tags, "app.machine_id", ResolveUnknown(appContextProvider.AppMachineId));
        SetOrAddTag(tags, "app.install_type", ResolveUnknown(appContextProvider.AppInstallType));
        SetOrAddTag(tags, "app.screen.resolution", ResolveUnknown(appContextProvider.AppScreenResolution));
        SetOrAddTag(tags, "app.screen.render_scale", ResolveUnknown(appContextProvider.AppScreenRenderScale));
        SetOrAddTag(tags, "app.offline", ResolveAppOffline(appContextProvider.AppOffline));
        AddRequiredSystemDiskTags(tags, appContextProvider);
    }

    /// <summary>
    /// Appends all eleven user keys unconditionally, with null fields set to "unknown". Unlike
    /// AddUserTagsWhenKnown it neither checks for existing keys nor skips empty strings, so
    /// repeated calls produce duplicate keys.
    /// </summary>
    internal static void AddUserTags(
        List<KeyValuePair<string, object?>> tags,
        IUserContextProvider? userContextProvider)
    {
        if (userContextProvider is null)
        {
            return;
        }

        tags.Add(TagOf("user.id", userContextProvider.UserId ?? Unknown));
        tags.Add(TagOf("user.league.name", userContextProvider.UserLeagueName ?? Unknown));
        tags.Add(TagOf("user.league.id", userContextProvider.UserLeagueId ?? Unknown));
        tags.Add(TagOf("user.conference.name", userContextProvider.UserConferenceName ?? Unknown));
        tags.Add(TagOf("user.conference.id", userContextProvider.UserConferenceId ?? Unknown));
        tags.Add(TagOf("user.division.name", userContextProvider.UserDivisionName ?? Unknown));
        tags.Add(TagOf("user.division.id", userContextProvider.UserDivisionId ?? Unknown));
        tags.Add(TagOf("user.team.name", userContextProvider.UserTeamName ?? Unknown));
        tags.Add(TagOf("user.team.id", userContextProvider.UserTeamId ?? Unknown));
        tags.Add(TagOf("user.sport.default", userContextProvider.UserSportDefault ?? Unknown));
        tags.Add(TagOf("user.sport.current", userContextProvider.UserSportCurrent ?? Unknown));
    }

    /// <summary>
    /// Delegates to AddViewTagsWhenKnown, so it has the same fill-only-missing behaviour.
    /// </summary>
    internal static void AddViewTags(
        List<KeyValuePair<string, object?>> tags,
        IViewContextProvider? viewContextProvider)
    {
        AddViewTagsWhenKnown(tags, viewContextProvider);
    }

    /// <summary>
    /// Adds only user values that are non-blank and whose key is not yet in the list. Unknown is
    /// never written, so an absent user leaves no user.* tags behind.
    /// </summary>
    internal static void AddUserTagsWhenKnown(
        List<KeyValuePair<string, object?>> tags,
        IUserContextProvider? userContextProvider)
    {
        if (userContextProvider is null)
        {
            return;
        }

        MergeTagIfMissing(tags, "user.id", userContextProvider.UserId);
        MergeTagIfMissing(tags, "user.league.name", userContextProvider.UserLeagueName);
        MergeTagIfMissing(tags, "user.league.id", userContextProvider.UserLeagueId);
        MergeTagIfMissing(tags, "user.conference.name", userContextProvider.UserConferenceName);
        MergeTagIfMissing(tags, "user.conference.id", userContextProvider.UserConferenceId);
        MergeTagIfMissing(tags, "user.division.name", userContextProvider.UserDivisionName);
        MergeTagIfMissing(tags, "user.division.id", userContextProvider.UserDivisionId);
        MergeTagIfMissing(tags, "user.team.name", userContextProvider.UserTeamName);
        MergeTagIfMissing(tags, "user.team.id", userContextProvider.UserTeamId);
        MergeTagIfMissing(tags, "user.sport.default", userContextProvider.UserSportDefault);
        MergeTagIfMissing(tags, "user.sport.current", userContextProvider.UserSportCurrent);
    }

    /// <summary>
    /// Fills missing view keys from the live provider. It writes a smaller key set than the
    /// snapshot helpers: no details, conference, division or per-event keys.
    /// </summary>
    internal static void AddViewTagsWhenKnown(
        List<KeyValuePair<string, object?>> tags,
        IViewContextProvider? viewContextProvider)
    {
        if (viewContextProvider is null)
        {
            return;
        }

        MergeTagIfMissing(tags, "view.area", viewContextProvider.ViewArea);
        MergeTagIfMissing(tags, "view.scouting.type", viewContextProvider.ViewScoutingType);
        // The expression is quoted when it starts with an object or array bracket. A blank
        // expression becomes null and is therefore skipped.
        MergeTagIfMissing(tags, "view.expression", FormatViewExpressionForTelemetry(viewContextProvider.ViewExpression));
        MergeTagIfMissing(tags, "view.data.source", viewContextProvider.ViewDataSource);
        MergeTagIfMissing(tags, "view.league.name", viewContextProvider.ViewLeagueName);
        MergeTagIfMissing(tags, "view.league.id", viewContextProvider.ViewLeagueId);
        MergeTagIfMissing(tags, "view.season.name", viewContextProvider.ViewSeasonName);
        MergeTagIfMissing(tags, "view.season.id", viewContextProvider.ViewSeasonId);
        MergeTagIfMissing(tags, "view.team.name", viewContextProvider.ViewTeamName);
        MergeTagIfMissing(tags, "view.team.id", viewContextProvider.ViewTeamId);
        MergeTagIfMissing(tags, "view.team.home.name", viewContextProvider.ViewTeamHomeName);
        MergeTagIfMissing(tags, "view.team.home.id", viewContextProvider.ViewTeamHomeId);
        MergeTagIfMissing(tags, "view.team.away.name", viewContextProvider.ViewTeamAwayName);
        MergeTagIfMissing(tags, "view.team.away.id", viewContextProvider.ViewTeamAwayId);
        MergeTagIfMissing(tags, "view.shared.status", viewContextProvider.ViewSharedStatus);
        MergeTagIfMissing(tags, "view.game.id", viewContextProvider.ViewGameId);
        MergeTagIfMissing(tags, "view.game.type", viewContextProvider.ViewGameType);
        MergeTagIfMissing(tags, "view.game.isCreatedFromFile", viewContextProvider.ViewGameIsCreatedFromFile);
        MergeTagIfMissing(tags, "view.game.events.count", viewContextProvider.ViewGameEventsCount);
        MergeTagIfMissing(tags, "view.game.pitchCom", viewContextProvider.ViewGamePitchCom);
        MergeTagIfMissing(tags, "view.game.hasLabels", viewContextProvider.ViewGameHasLabels);
        MergeTagIfMissing(tags, "view.game.groups", viewContextProvider.ViewGameGroups);
        MergeTagIfMissing(tags, "view.game.isLinked", viewContextProvider.ViewGameIsLinked);
        MergeTagIfMissing(tags, "view.player.name", viewContextProvider.ViewPlayerName);
        MergeTagIfMissing(tags, "view.player.id", viewContextProvider.ViewPlayerId);
        MergeTagIfMissing(tags, "view.video.asset.type", viewContextProvider.ViewVideoAssetType);
        MergeTagIfMissing(tags, "view.video.preroll", viewContextProvider.ViewVideoPreroll);
        MergeTagIfMissing(tags, "view.video.angle.count", viewContextProvider.ViewVideoAngleCount);
        MergeTagIfMissing(tags, "view.selected.angles", viewContextProvider.ViewSelectedAngles);
        MergeTagIfMissing(tags, "view.search.player.type", viewContextProvider.ViewSearchPlayerType);
        MergeTagIfMissing(tags, "view.results.count", viewContextProvider.ViewResultsCount);
        MergeTagIfMissing(tags, "view.results.filtered.count", viewContextProvider.ViewFilteredResultsCount);
    }

    /// <summary>
    /// Makes view tags already on the activity win over list entries. Each key the activity holds
    /// with a non-blank value replaces every list entry of that key. Keys the activity lacks keep
    /// their list values.
    /// </summary>
    internal static void OverlayViewTagsFromActivity(List<KeyValuePair<string, object?>> tags, Activity? activity)
    {
        if (activity is null)
        {
            return;
        }

        OverlayTagFromActivity(tags, activity, "view.area");
        OverlayTagFromActivity(tags, activity, "view.scouting.type");
        OverlayTagFromActivity(tags, activity, "view.expression");
        OverlayTagFromActivity(tags, activity, "view.data.source");
        OverlayTagFromActivity(tags, activity, "view.league.name");
        OverlayTagFromActivity(tags, activity, "view.league.id");
        OverlayTagFromActivity(tags, activity, "view.season.name");
        OverlayTagFromActivity(tags, activity, "view.season.id");
        OverlayTagFromActivity(tags, activity, "view.team.name");
        OverlayTagFromActivity(tags, activity, "view.team.id");
        OverlayTagFromActivity(tags, activity, "view.team.home.name");
        OverlayTagFromActivity(tags, activity, "view.team.home.id");
        OverlayTagFromActivity(tags, activity, "view.team.away.name");
        OverlayTagFromActivity(tags, activity, "view.team.away.id");
        OverlayTagFromActivity(tags, activity, "view.shared.status");
        OverlayTagFromActivity(tags, activity, "view.game.id");
        OverlayTagFromActivity(tags, activity, "view.game.type");
        OverlayTagFromActivity(tags, activity, "view.game.isCreatedFromFile");
        OverlayTagFromActivity(tags, activity, "view.game.events.count");
        OverlayTagFromActivity(tags, activity, "view.game.pitchCom");
        OverlayTagFromActivity(tags, activity, "view.game.hasLabels");
        OverlayTagFromActivity(tags, activity, "view.game.groups");
        OverlayTagFromActivity(tags, activity, "view.game.isLinked");
        OverlayTagFromActivity(tags, activity, "view.player.name");
        OverlayTagFromActivity(tags, activity, "view.player.id");
        OverlayTagFromActivity(tags, activity, "view.video.asset.type");
        OverlayTagFromActivity(tags, activity, "view.video.preroll");
        OverlayTagFromActivity(tags, activity, "view.video.angle.count");
        OverlayTagFromActivity(tags, activity, "view.selected.angles");
        OverlayTagFromActivity(tags, activity, "view.search.player.type");
        OverlayTagFromActivity(tags, activity, "view.results.count");
        OverlayTagFromActivity(tags, activity, "view.results.filtered.count");
    }

    /// <summary>
    /// Copies the action context and count from the activity when present. It appends without
    /// removing existing entries, so it is meant for lists that do not already hold these keys.
    /// </summary>
    internal static void AddActivityViewTags(List<KeyValuePair<string, object?>> tags, Activity? activity)
    {
        if (activity is null)
        {
            return;
        }

        AddTagFromActivityIfSet(tags, activity, "view.action.context");
        AddTagFromActivityIfSet(tags, activity, "view.action.count");
    }

    /// <summary>
    /// Same as AddRequiredSystemDiskTags.
    /// </summary>
    internal static void AddSystemDiskTags(
        List<KeyValuePair<string, object?>> tags,
        IAppContextProvider? appContextProvider)
    {
        AddRequiredSystemDiskTags(tags, appContextProvider);
    }

    /// <summary>
    /// Guarantees both disk keys exist exactly once per call site, overwriting earlier values, with
    /// "unknown" when the provider is missing or reports a blank value.
    /// </summary>
    internal static void AddRequiredSystemDiskTags(
        List<KeyValuePair<string, object?>> tags,
        IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            SetOrAddTag(tags, "system.videoCacheGb", Unknown);
            SetOrAddTag(tags, "system.freeDiskGb", Unknown);
            return;
        }

        SetOrAddTag(tags, "system.videoCacheGb", ResolveUnknown(appContextProvider.SystemVideoCacheGb));
        SetOrAddTag(tags, "system.freeDiskGb", ResolveUnknown(appContextProvider.SystemFreeDiskGb));
    }

    /// <summary>
    /// Appends the four OS and host keys with blank values shown as "unknown". Existing entries are
    /// not checked, so this suits lists that lack these keys.
    /// </summary>
    internal static void AddOsAndHostTags(
        List<KeyValuePair<string, object?>> tags,
        IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            tags.Add(TagOf("os.type", Unknown));
            tags.Add(TagOf("os.name", Unknown));
            tags.Add(TagOf("os.version", Unknown));
            tags.Add(TagOf("host.arch", Unknown));
            return;
        }

        tags.Add(TagOf("os.type", ResolveUnknown(appContextProvider.OsType)));
        tags.Add(TagOf("os.name", ResolveUnknown(appContextProvider.OsName)));
        tags.Add(TagOf("os.version", ResolveUnknown(appContextProvider.OsVersion)));
        tags.Add(TagOf("host.arch", ResolveUnknown(appContextProvider.HostArch)));
    }

    /// <summary>
    /// Adds app.offline as "true" or "false" only if the list has no such key yet. An existing
    /// value of any kind, including "unknown", is kept.
    /// </summary>
    internal static void AddAppOfflineTagWhenKnown(
        List<KeyValuePair<string, object?>> tags,
        IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            return;
        }

        MergeTagIfMissing(tags, "app.offline", ResolveAppOffline(appContextProvider.AppOffline));
    }

    /// <summary>
    /// Attribute counterpart of AddAppOfflineTagWhenKnown. A record that already carries
    /// app.offline keeps its value.
    /// </summary>
    private static void AddAppOfflineAttributeWhenKnown(
        List<KeyValuePair<string, object?>> attributes,
        IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            return;
        }

        // The key check is what prevents a second app.offline attribute on a record that already
        // has one.
        if (attributes.Any(attribute => attribute.Key == "app.offline"))
        {
            return;
        }

        attributes.Add(AttributeOf("app.offline", ResolveAppOffline(appContextProvider.AppOffline)));
    }

    /// <summary>
    /// Appends OS and host attributes for the non-analytics log path; AddAppAttributes calls it
    /// once a provider is known to exist.
    /// </summary>
    private static void AddOsAndHostAttributes(
        List<KeyValuePair<string, object?>> attributes,
        IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            attributes.Add(AttributeOf("os.type", Unknown));
            attributes.Add(AttributeOf("os.name", Unknown));
            attributes.Add(AttributeOf("os.version", Unknown));
            attributes.Add(AttributeOf("host.arch", Unknown));
            return;
        }

        attributes.Add(AttributeOf("os.type", ResolveUnknown(appContextProvider.OsType)));
        attributes.Add(AttributeOf("os.name", ResolveUnknown(appContextProvider.OsName)));
        attributes.Add(AttributeOf("os.version", ResolveUnknown(appContextProvider.OsVersion)));
        attributes.Add(AttributeOf("host.arch", ResolveUnknown(appContextProvider.HostArch)));
    }

    /// <summary>
    /// The caller has already checked for a null provider; blank values become "unknown" and SetTag
    /// replaces earlier values.
    /// </summary>
    private static void AddOsAndHostActivityTags(Activity activity, IAppContextProvider appContextProvider)
    {
        activity.SetTag("os.type", ResolveUnknown(appContextProvider.OsType));
        activity.SetTag("os.name", ResolveUnknown(appContextProvider.OsName));
        activity.SetTag("os.version", ResolveUnknown(appContextProvider.OsVersion));
        activity.SetTag("host.arch", ResolveUnknown(appContextProvider.HostArch));
    }

    /// <summary>
    /// Writes disk tags only for non-blank values and leaves any earlier tag in place otherwise.
    /// </summary>
    private static void SetSystemDiskActivityTags(Activity activity, IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            return;
        }

        SetActivityTagIfSet(activity, "system.videoCacheGb", appContextProvider.SystemVideoCacheGb);
        SetActivityTagIfSet(activity, "system.freeDiskGb", appContextProvider.SystemFreeDiskGb);
    }

    /// <summary>
    /// Appends the full app attribute set in a fixed order: version, then OS and host, then the
    /// other app keys, offline, and disk. A null provider adds nothing at all, unlike AddAppTags.
    /// </summary>
    private static void AddAppAttributes(
        List<KeyValuePair<string, object?>> attributes,
        IAppContextProvider? appContextProvider)
    {
        if (appContextProvider is null)
        {
            return;
        }

        attributes.Add(AttributeOf("app.version", ResolveUnknown(appContextProvider.AppVersion)));
        AddOsAndHostAttributes(attributes, appContextProvider);
        attributes.Add(AttributeOf("app.environment", ResolveUnknown(appContextProvider.AppEnvironment)));
        attributes.Add(AttributeOf("app.machine_id", ResolveUnknown(appContextProvider.AppMachineId)));
        attributes.Add(AttributeOf("app.install_type", ResolveUnknown(appContextProvider.AppInstallType)));
        attributes.Add(AttributeOf("app.screen.resolution", ResolveUnknown(appContextProvider.AppScreenResolution)));
        attributes.Add(AttributeOf("app.screen.render_scale", ResolveUnknown(appContextProvider.AppScreenRenderScale)));
        attributes.Add(AttributeOf("app.offline", ResolveAppOffline(appContextProvider.AppOffline)));
        attributes.Add(AttributeOf("system.videoCacheGb", ResolveUnknown(appContextProvider.SystemVideoCacheGb)));
        attributes.Add(AttributeOf("system.freeDiskGb", ResolveUnknown(appContextProvider.SystemFreeDiskGb)));
    }

    /// <summary>
    /// Appends every user attribute. Null fields become "unknown", while empty strings are kept as
    /// they are.
    /// </summary>
    private static void AddUserAttributes(
        List<KeyValuePair<string, object?>> attributes,
        IUserContextProvider? userContextProvider)
    {
        if (userContextProvider is null)
        {
            return;
        }

        attributes.Add(AttributeOf("user.id", userContextProvider.UserId ?? Unknown));
        attributes.Add(AttributeOf("user.league.name", userContextProvider.UserLeagueName ?? Unknown));
        attributes.Add(AttributeOf("user.league.id", userContextProvider.UserLeagueId ?? Unknown));
        attributes.Add(AttributeOf("user.conference.name", userContextProvider.UserConferenceName ?? Unknown));
        attributes.Add(AttributeOf("user.conference.id", userContextProvider.UserConferenceId ?? Unknown));
        attributes.Add(AttributeOf("user.division.name", userContextProvider.UserDivisionName ?? Unknown));
        attributes.Add(AttributeOf("user.division.id", userContextProvider.UserDivisionId ?? Unknown));
        attributes.Add(AttributeOf("user.team.name", userContextProvider.UserTeamName ?? Unknown));
        attributes.Add(AttributeOf("user.team.id", userContextProvider.UserTeamId ?? Unknown));
        attributes.Add(AttributeOf("user.sport.default", userContextProvider.UserSportDefault ?? Unknown));
        attributes.Add(AttributeOf("user.sport.current", userContextProvider.UserSportCurrent ?? Unknown));
    }

    /// <summary>
    /// Appends non-blank view attributes from the live provider. It uses the same key set as
    /// AddViewTagsWhenKnown but does not check existing keys.
    /// </summary>
    private static void AddViewAttributes(
        List<KeyValuePair<string, object?>> attributes,
        IViewContextProvider? viewContextProvider)
    {
        if (viewContextProvider is null)
        {
            return;
        }

        AddAttributeIfSet(attributes, "view.area", viewContextProvider.ViewArea);
        AddAttributeIfSet(attributes, "view.scouting.type", viewContextProvider.ViewScoutingType);
        // The raw expression is written here, unquoted; only AddViewTagsWhenKnown applies
        // FormatViewExpressionForTelemetry.
        AddAttributeIfSet(attributes, "view.expression", viewContextProvider.ViewExpression);
        AddAttributeIfSet(attributes, "view.data.source", viewContextProvider.ViewDataSource);
        AddAttributeIfSet(attributes, "view.league.name", viewContextProvider.ViewLeagueName);
        AddAttributeIfSet(attributes, "view.league.id", viewContextProvider.ViewLeagueId);
        AddAttributeIfSet(attributes, "view.season.name", viewContextProvider.ViewSeasonName);
        AddAttributeIfSet(attributes, "view.season.id", viewContextProvider.ViewSeasonId);
        AddAttributeIfSet(attributes, "view.team.name", viewContextProvider.ViewTeamName);
        AddAttributeIfSet(attributes, "view.team.id", viewContextProvider.ViewTeamId);
        AddAttributeIfSet(attributes, "view.team.home.name", viewContextProvider.ViewTeamHomeName);
        AddAttributeIfSet(attributes, "view.team.home.id", viewContextProvider.ViewTeamHomeId);
        AddAttributeIfSet(attributes, "view.team.away.name", viewContextProvider.ViewTeamAwayName);
        AddAttributeIfSet(attributes, "view.team.away.id", viewContextProvider.ViewTeamAwayId);
        AddAttributeIfSet(attributes, "view.shared.status", viewContextProvider.ViewSharedStatus);
        AddAttributeIfSet(attributes, "view.game.id", viewContextProvider.ViewGameId);
        AddAttributeIfSet(attributes, "view.game.type", viewContextProvider.ViewGameType);
        AddAttributeIfSet(attributes, "view.game.isCreatedFromFile", viewContextProvider.ViewGameIsCreatedFromFile);
        AddAttributeIfSet(attributes, "view.game.events.count", viewContextProvider.ViewGameEventsCount);
        AddAttributeIfSet(attributes, "view.game.pitchCom", viewContextProvider.ViewGamePitchCom);
        AddAttributeIfSet(attributes, "view.game.hasLabels", viewContextProvider.ViewGameHasLabels);
        AddAttributeIfSet(attributes, "view.game.groups", viewContextProvider.ViewGameGroups);
        AddAttributeIfSet(attributes, "view.game.isLinked", viewContextProvider.ViewGameIsLinked);
        AddAttributeIfSet(attributes, "view.player.name", viewContextProvider.ViewPlayerName);
        AddAttributeIfSet(attributes, "view.player.id", viewContextProvider.ViewPlayerId);
        AddAttributeIfSet(attributes, "view.video.asset.type", viewContextProvider.ViewVideoAssetType);
        AddAttributeIfSet(attributes, "view.video.preroll", viewContextProvider.ViewVideoPreroll);
        AddAttributeIfSet(attributes, "view.video.angle.count", viewContextProvider.ViewVideoAngleCount);
        AddAttributeIfSet(attributes, "view.selected.angles", viewContextProvider.ViewSelectedAngles);
        AddAttributeIfSet(attributes, "view.search.player.type", viewContextProvider.ViewSearchPlayerType);
        AddAttributeIfSet(attributes, "view.results.count", viewContextProvider.ViewResultsCount);
        AddAttributeIfSet(attributes, "view.results.filtered.count", viewContextProvider.ViewFilteredResultsCount);
    }

    /// <summary>
    /// Fills view tags the activity does not already carry. This includes view.details, which the
    /// list-based provider helpers omit. The expression and scouting type are passed through raw,
    /// unlike the snapshot path.
    /// </summary>
    private static void SetViewActivityTags(Activity activity, IViewContextProvider? viewContextProvider)
    {
        if (viewContextProvider is null)
        {
            return;
        }

        SetActivityTagIfNotSet(activity, "view.area", viewContextProvider.ViewArea);
        SetActivityTagIfNotSet(activity, "view.details", viewContextProvider.ViewDetails);
        SetActivityTagIfNotSet(activity, "view.scouting.type", viewContextProvider.ViewScoutingType);
        SetActivityTagIfNotSet(activity, "view.expression", viewContextProvider.ViewExpression);
        SetActivityTagIfNotSet(activity, "view.data.source", viewContextProvider.ViewDataSource);
        SetActivityTagIfNotSet(activity, "view.league.name", viewContextProvider.ViewLeagueName);
        SetActivityTagIfNotSet(activity, "view.league.id", viewContextProvider.ViewLeagueId);
        SetActivityTagIfNotSet(activity, "view.season.name", viewContextProvider.ViewSeasonName);
        SetActivityTagIfNotSet(activity, "view.season.id", viewContextProvider.ViewSeasonId);
        SetActivityTagIfNotSet(activity, "view.team.name", viewContextProvider.ViewTeamName);
        SetActivityTagIfNotSet(activity, "view.team.id", viewContextProvider.ViewTeamId);
        SetActivityTagIfNotSet(activity, "view.team.home.name", viewContextProvider.ViewTeamHomeName);
        SetActivityTagIfNotSet(activity, "view.team.home.id", viewContextProvider.ViewTeamHomeId);
        SetActivityTagIfNotSet(activity, "view.team.away.name", viewContextProvider.ViewTeamAwayName);
        SetActivityTagIfNotSet(activity, "view.team.away.id", viewContextProvider.ViewTeamAwayId);
        SetActivityTagIfNotSet(activity, "view.shared.status", viewContextProvider.ViewSharedStatus);
        SetActivityTagIfNotSet(activity, "view.game.id", viewContextProvider.ViewGameId);
        SetActivityTagIfNotSet(activity, "view.game.type", viewContextProvider.ViewGameType);
        SetActivityTagIfNotSet(activity, "view.game.isCreatedFromFile", viewContextProvider.ViewGameIsCreatedFromFile);
        SetActivityTagIfNotSet(activity, "view.game.events.count", viewContextProvider.ViewGameEventsCount);
        SetActivityTagIfNotSet(activity, "view.game.pitchCom", viewContextProvider.ViewGamePitchCom);
        SetActivityTagIfNotSet(activity, "view.game.hasLabels", viewContextProvider.ViewGameHasLabels);
        SetActivityTagIfNotSet(activity, "view.game.groups", viewContextProvider.ViewGameGroups);
        SetActivityTagIfNotSet(activity, "view.game.isLinked", viewContextProvider.ViewGameIsLinked);
        SetActivityTagIfNotSet(activity, "view.player.name", viewContextProvider.ViewPlayerName);
        SetActivityTagIfNotSet(activity, "view.player.id", viewContextProvider.ViewPlayerId);
        SetActivityTagIfNotSet(activity, "view.video.asset.type", viewContextProvider.ViewVideoAssetType);
        SetActivityTagIfNotSet(activity, "view.video.preroll", viewContextProvider.ViewVideoPreroll);
        SetActivityTagIfNotSet(activity, "view.video.angle.count", viewContextProvider.ViewVideoAngleCount);
        SetActivityTagIfNotSet(activity, "view.selected.angles", viewContextProvider.ViewSelectedAngles);
        SetActivityTagIfNotSet(activity, "view.search.player.type", viewContextProvider.ViewSearchPlayerType);
        SetActivityTagIfNotSet(activity, "view.results.count", viewContextProvider.ViewResultsCount);
        SetActivityTagIfNotSet(activity, "view.results.filtered.count", viewContextProvider.ViewFilteredResultsCount);
    }

    /// <summary>
    /// Appends only non-blank values and does not check whether the key already exists.
    /// </summary>
    private static void AddTagIfSet(
        List<KeyValuePair<string, object?>> tags,
        string key,
        string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            tags.Add(TagOf(key, value));
        }
    }

    /// <summary>
    /// Reads one tag from the activity as text and appends it when non-blank.
    /// </summary>
    private static void AddTagFromActivityIfSet(
        List<KeyValuePair<string, object?>> tags,
        Activity activity,
        string key)
    {
        // If the key is absent, FirstOrDefault yields a default pair whose Value is null, so the
        // result is null and nothing is added. A non-string tag value is converted with ToString.
        string? value = activity.TagObjects
            .FirstOrDefault(tag => tag.Key == key)
            .Value?
            .ToString();

        AddTagIfSet(tags, key, value);
    }

    /// <summary>
    /// Same rule as AddTagIfSet, applied to the attribute lists built for log records.
    /// </summary>
    private static void AddAttributeIfSet(
        List<KeyValuePair<string, object?>> attributes,
        string key,
        string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            attributes.Add(AttributeOf(key, value));
        }
    }

    /// <summary>
    /// First writer wins: a blank value or any existing tag with this key leaves the activity
    /// unchanged. This is what keeps snapshot values ahead of the live provider.
    /// </summary>
    private static void SetActivityTagIfNotSet(Activity activity, string key, string? value)
    {
        if (string.IsNullOrWhiteSpace(value) || activity.TagObjects.Any(tag => tag.Key == key))
        {
            return;
        }

        activity.SetTag(key, value);
    }

    /// <summary>
    /// Replaces list entries with the activity's value for one key when that value is non-blank.
    /// </summary>
    private static void OverlayTagFromActivity(
        List<KeyValuePair<string, object?>> tags,
        Activity activity,
        string key)
    {
        string? value = activity.TagObjects
            .FirstOrDefault(tag => tag.Key == key)
            .Value?
            .ToString();
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        // Removes every earlier entry with the key, not just the first, and then appends. The key
        // therefore ends up once, at the end of the list. For example, [view.area=A, x=1] with
        // activity view.area=B becomes [x=1, view.area=B].
        tags.RemoveAll(tag => tag.Key == key);
        tags.Add(TagOf(key, value));
    }

    /// <summary>
    /// Sets an activity tag only for non-blank values, overwriting any existing tag with the key.
    /// </summary>
    private static void SetActivityTagIfSet(Activity activity, string key, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            activity.SetTag(key, value);
        }
    }

    /// <summary>
    /// Adds the value only when it is non-blank and the key is absent. A key already present blocks
    /// the add whatever its value, even "unknown".
    /// </summary>
    private static void MergeTagIfMissing(
        List<KeyValuePair<string, object?>> tags,
        string key,
        string? value)
    {
        if (string.IsNullOrWhiteSpace(value) || tags.Any(tag => tag.Key == key))
        {
            return;
        }

        tags.Add(TagOf(key, value));
    }

    /// <summary>
    /// Replaces the first entry with this key in place, keeping its position, or appends one if
    /// none exists. Later duplicates of the key, if any, are left untouched.
    /// </summary>
    private static void SetOrAddTag(
        List<KeyValuePair<string, object?>> tags,
        string key,
        object? value)
    {
        for (int index = 0; index < tags.Count; index++)
        {
            if (tags[index].Key != key)
            {
                continue;
            }

            tags[index] = TagOf(key, value);
            return;
        }

        tags.Add(TagOf(key, value));
    }

    /// <summary>
    /// Both factories build the same pair; the two names only mark whether the pair is destined for
    /// a tag list or a log attribute list.
    /// </summary>
    private static KeyValuePair<string, object?> TagOf(string key, object? value) => new(key, value);

    private static KeyValuePair<string, object?> AttributeOf(string key, object? value) => new(key, value);

    /// <summary>
    /// Treats null, empty and whitespace alike. For example, "  " becomes "unknown", while " x " is
    /// returned unchanged.
    /// </summary>
    private static string ResolveUnknown(string? value) => string.IsNullOrWhiteSpace(value) ? Unknown : value;

    /// <summary>
    /// Normalises the offline flag to lowercase text. Only a case-insensitive match of "True" gives
    /// "true", so "TRUE" becomes "true" while null, "", "1" or "yes" all become "false".
    /// </summary>
    internal static string ResolveAppOffline(string? value) =>
        string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase)
            ? bool.TrueString.ToLowerInvariant()
            : bool.FalseString.ToLowerInvariant();

    /// <summary>
    /// Adds a zero duration, as a double, only when the attribute list has none, keeping the value
    /// type the same as the durations set by WithActivityDurationMs.
    /// </summary>
    private static void EnsureActivityDurationMs(
        List<KeyValuePair<string, object?>> attributes)
    {
        if (attributes.Any(attribute => attribute.Key == "activity.duration_ms"))
        {
            return;
        }

        attributes.Add(AttributeOf("activity.duration_ms", 0d));
    }

    /// <summary>
    /// Returning null for a blank expression lets MergeTagIfMissing skip the key instead of writing
    /// an empty tag.
    /// </summary>
    private static string? FormatViewExpressionForTelemetry(string? expression)
    {
        if (string.IsNullOrWhiteSpace(expression))
            return null;

        // Quote object/array payloads so they are sent as plain strings.
        var trimmed = expression.TrimStart();
        // Leading whitespace is ignored for the bracket check, but the untrimmed expression is
        // what gets wrapped: "  [1,2]" becomes "'  [1,2]'". Any other text is returned unchanged.
        if (trimmed.StartsWith('{') || trimmed.StartsWith('['))
            return $"'{expression}'";

        return expression;
    }
}
