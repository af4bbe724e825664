/*
 * Turns possession and play-by-play descriptions, whose segments are joined by ">", into typed
 * results: event types and play types for each player in a possession, or one event type for a
 * play-by-play entry. A possession string is first cut at the primary player's name, so the player
 * before that name and the primary player each get their own entries. Each part's player name is
 * the text before its first " > ", with leading digits and spaces stripped. Types come from exact
 * segment matches or from ContainsSubstring checks, tried in a fixed priority order, and the first
 * match decides the result.
 */
using Pelberia.Client;
using Pelberia.Client.Controls.Timeline;

namespace Pelberia.Editor.ViewModel.Panels;

public static class PossessionDescriptionParser
{
    /// <summary>
    /// Includes the space, so that a leading jersey number and the space after it are both
    /// stripped, e.g. "23 Smith" becomes "Smith".
    /// </summary>
    private static readonly char[] PlayerNumberChars = { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', ' ' };
    /// <summary>
    /// Padded with spaces, unlike the bare "&gt;" used for splitting elsewhere, so a player name
    /// ends at the first " &gt; ".
    /// </summary>
    private static readonly string EventSeparator = " > ";

    /// <summary>
    /// Each node matches only when its Name equals a whole trimmed segment. Every node here has no
    /// children, so a match always yields the node's own PlayType.
    /// </summary>
    private static readonly PlayTypeNode[] PlayTypeNodes =
    {
        new("Transition", PlayType.Transition, Array.Empty<PlayTypeNode>()),
        new("Post-Up", PlayType.PostUp, Array.Empty<PlayTypeNode>()),
        new("P&R Ball Handler", PlayType.PnRBallHandler, Array.Empty<PlayTypeNode>()),
        new("P&R Roll Man", PlayType.PnRRollMan, Array.Empty<PlayTypeNode>()),
        new("ISO", PlayType.Iso, Array.Empty<PlayTypeNode>()),
        new("Off Screen", PlayType.OffScreen, Array.Empty<PlayTypeNode>()),
        new("Hand Off", PlayType.HandOff, Array.Empty<PlayTypeNode>()),
        new("Spot-Up", PlayType.SpotUp, Array.Empty<PlayTypeNode>()),
        new("Cut", PlayType.Cut, Array.Empty<PlayTypeNode>()),
        new("Offensive Rebound", PlayType.OffReb, Array.Empty<PlayTypeNode>())
    };

    /// <summary>
    /// Yields one entry per part from SplitDescription, which is one or two parts, and tags every
    /// entry with the same teamName.
    /// </summary>
    public static IEnumerable<PossessionInfo<EventViewType>> GetPossessionEventType(
        string possessionDescription, string possessionPlayer, string teamName)
    {
        foreach (string divided in SplitDescription(possessionDescription, possessionPlayer))
        {
            string playerName = GetPlayerNameFromPossessionDescription(divided);
            EventViewType eventType = GetEventTypeFromPlainTextDescription(divided);
            yield return new PossessionInfo<EventViewType>(playerName, teamName, eventType);
        }
    }

    /// <summary>
    /// Splitting and trimming turn "Make 2 Pts &gt; 1 Pts" into ["Make 2 Pts", "1 Pts"], which
    /// resolves to TwoPtScorePlus1.
    /// </summary>
    public static EventViewType GetPlayByPlayEventType(string originalDescription, string? clipResult = null) =>
        GetPlayByPlayEventType(originalDescription.Split(">", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries), clipResult);

    /// <summary>
    /// A part yields one entry for each node whose name matches one of its segments, in
    /// PlayTypeNodes order. A part with no match yields nothing.
    /// </summary>
    public static IEnumerable<PossessionInfo<PlayType>> GetPossessionPlayType(
        string originalDescription, string possessionPlayer, string teamName)
    {
        foreach (string divided in SplitDescription(originalDescription, possessionPlayer))
        {
            string playerName = GetPlayerNameFromPossessionDescription(divided);
            string[] description = divided.Split(">", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            foreach (PossessionInfo<PlayType> entry in PlayTypeNodes
                         .SelectMany(node => GetPossessionPlayTypeForNode(description, playerName, teamName, node)))
                yield return entry;
        }
    }

    private static IEnumerable<PossessionInfo<PlayType>> GetPossessionPlayTypeForNode(
        string[] description, string playerName, string teamName, PlayTypeNode parentNode)
    {
        // Enumerable.Contains compares whole segments, so "Cut" does not match a segment such as
        // "Cut Left".
        if (!description.Contains(parentNode.Name))
            return Array.Empty<PossessionInfo<PlayType>>();

        return parentNode.Children
            .Where(childNode => description.Contains(childNode.Name))
            .Select(childNode => new PossessionInfo<PlayType>(playerName, teamName, childNode.PlayType))
            .DefaultIfEmpty(new PossessionInfo<PlayType>(playerName, teamName, parentNode.PlayType));
    }

    /// <summary>
    /// FirstOrDefault uses these rules, so declaration order sets priority. For example, segments
    /// holding both "Assist" and "Turnover" give Assist.
    /// </summary>
    private static readonly PlayByPlayEventRule[] PlayByPlayEventRules =
    {
        new(desc => desc.Contains("Assist"), EventViewType.Assist),
        new(desc => desc.Contains("Defensive Rebound"), EventViewType.DefReb),
        new(desc => desc.Contains("Offensive Rebound"), EventViewType.OffReb),
        new(desc => desc.Contains("Steal"), EventViewType.Steal),
        new(desc => desc.Contains("Block"), EventViewType.Block),
        new(desc => desc.ContainsSubstring("Offensive Foul", StringComparison.InvariantCultureIgnoreCase) || desc.Contains("Personal Foul"), EventViewType.PersonalFoul),
        new(desc => desc.Contains("Technical Foul"), EventViewType.TechnicalFoul),
        new(desc => desc.Contains("Turnover"), EventViewType.Turnover),
    };

    private static EventViewType GetEventTypeFromPlainTextDescription(string originalDescription)
    {
        string[] description = originalDescription.Split(">", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        // Shot kinds are tested before the generic segments, so a made shot with a "Foul" segment
        // still gives a score type.
        if (description.ContainsSubstring("Make 2 Pts", StringComparison.InvariantCultureIgnoreCase))
        {
            // "1 Pts" is tested before "0 Pts", so a part holding both segments gives the Plus1
            // type.
            if (description.Contains("1 Pts")) return EventViewType.TwoPtScorePlus1;
            if (description.Contains("0 Pts")) return EventViewType.TwoPtScoreAnd1;
            return EventViewType.TwoPtScore;
        }
        if (description.ContainsSubstring("Miss 2 Pts", StringComparison.InvariantCultureIgnoreCase))
            return EventViewType.TwoPtMiss;

        if (description.ContainsSubstring("Make 3 Pts", StringComparison.InvariantCultureIgnoreCase))
        {
            if (description.Contains("1 Pts")) return EventViewType.ThreePtScorePlus1;
            if (description.Contains("0 Pts")) return EventViewType.ThreePtScoreAnd1;
            return EventViewType.ThreePtScore;
        }
        if (description.ContainsSubstring("Miss 3 Pts", StringComparison.InvariantCultureIgnoreCase))
            return EventViewType.ThreePtMiss;

        // Every later check is an exact segment match, tried in this order, and text that matches
        // none of them gives Unknown.
        if (description.Contains("Free Throw")) return EventViewType.FreeThrowMiss;
        if (description.Contains("Turnover")) return EventViewType.Turnover;
        if (description.Contains("Run Offense")) return EventViewType.OffReb;
        if (description.Contains("Shot Clock Violation")) return EventViewType.Turnover;
        if (description.Contains("Foul")) return EventViewType.Fouled;

        return EventViewType.Unknown;
    }

    /// <summary>
    /// Priority order is: made or missed two, made or missed three, free throw, rule table, then
    /// the clip-result fallback.
    /// </summary>
    private static EventViewType GetPlayByPlayEventType(string[] description, string? clipResult)
    {
        if (TryGetShotEventType(description, "Make 2 Pts", EventViewType.TwoPtScore, EventViewType.TwoPtScorePlus1, EventViewType.TwoPtScoreAnd1, out EventViewType twoPtEvent))
            return twoPtEvent;

        // Misses pass the same type three times, so a point segment cannot change the result.
        if (TryGetShotEventType(description, "Miss 2 Pts", EventViewType.TwoPtMiss, EventViewType.TwoPtMiss, EventViewType.TwoPtMiss, out EventViewType missedTwoPtEvent))
            return missedTwoPtEvent;

        if (TryGetShotEventType(description, "Make 3 Pts", EventViewType.ThreePtScore, EventViewType.ThreePtScorePlus1, EventViewType.ThreePtScoreAnd1, out EventViewType threePtEvent))
            return threePtEvent;

        if (TryGetShotEventType(description, "Miss 3 Pts", EventViewType.ThreePtMiss, EventViewType.ThreePtMiss, EventViewType.ThreePtMiss, out EventViewType missedThreePtEvent))
            return missedThreePtEvent;

        if (TryGetFreeThrowEventType(description, out EventViewType freeThrowEvent))
            return freeThrowEvent;

        if (TryGetRuleBasedPlayByPlayEventType(description, out EventViewType ruleBasedEvent))
            return ruleBasedEvent;

        // This reaches a free-throw result only when clipResult is exactly "Free Throw". Segments
        // such as ["Shot", "Any Type", "Made"] then give FreeThrowScore.
        if (description.Contains("Shot") && description.Contains("Any Type"))
        {
            if (clipResult == "Free Throw")
            {
                if (description.Contains("Made")) return EventViewType.FreeThrowScore;
                if (description.Contains("Missed")) return EventViewType.FreeThrowMiss;
            }
        }

        return EventViewType.Unknown;
    }

    /// <summary>
    /// plusOneType is returned for a "1 Pts" segment and andOneType for "0 Pts". When both are
    /// present, "1 Pts" wins because it is checked first.
    /// </summary>
    private static bool TryGetShotEventType(string[] description, string shotType, EventViewType defaultType, EventViewType plusOneType, EventViewType andOneType, out EventViewType eventType)
    {
        if (!description.ContainsSubstring(shotType, StringComparison.InvariantCultureIgnoreCase))
        {
            eventType = EventViewType.Unknown;
            return false;
        }

        if (description.Contains("1 Pts"))
        {
            eventType = plusOneType;
            return true;
        }

        if (description.Contains("0 Pts"))
        {
            eventType = andOneType;
            return true;
        }

        eventType = defaultType;
        return true;
    }

    /// <summary>
    /// Returns false when neither "Made" nor "Missed" is a segment, so GetPlayByPlayEventType goes
    /// on to the rule table instead of stopping at Unknown.
    /// </summary>
    private static bool TryGetFreeThrowEventType(string[] description, out EventViewType eventType)
    {
        if (!description.ContainsSubstring("Free Throw", StringComparison.InvariantCultureIgnoreCase))
        {
            eventType = EventViewType.Unknown;
            return false;
        }

        if (description.Contains("Made"))
        {
            eventType = EventViewType.FreeThrowScore;
            return true;
        }

        if (description.Contains("Missed"))
        {
            eventType = EventViewType.FreeThrowMiss;
            return true;
        }

        eventType = EventViewType.Unknown;
        return false;
    }

    private static bool TryGetRuleBasedPlayByPlayEventType(string[] description, out EventViewType eventType)
    {
        var rule = PlayByPlayEventRules.FirstOrDefault(rule => rule.IsMatch(description));
        if (rule is not null)
        {
            eventType = rule.EventType;
            return true;
        }

        eventType = EventViewType.Unknown;
        return false;
    }

    /// <summary>
    /// With no " &gt; " in the text, the whole description is used. "7 Kim &gt; Make 2 Pts" gives
    /// "Kim".
    /// </summary>
    private static string GetPlayerNameFromPossessionDescription(string description)
    {
        int eventSeparatorIndex = description.IndexOf(EventSeparator, StringComparison.Ordinal);
        if (eventSeparatorIndex < 0)
            eventSeparatorIndex = description.Length;

        return description[..eventSeparatorIndex].TrimStart(PlayerNumberChars);
    }

    /// <summary>
    /// A match below index 6, including a missing name (-1), leaves the description whole. For "5
    /// Lee &gt; Pass &gt; 7 Kim &gt; Make 2 Pts" with "Kim" found at index 17, the parts are "5 Lee
    /// &gt; Pass &gt; 7 " (name "Lee") and "Kim &gt; Make 2 Pts" (name "Kim").
    /// </summary>
    private static IEnumerable<string> SplitDescription(string description, string primaryPlayer)
    {
        int primaryPlayerNameIndex = description.IndexOf(primaryPlayer, StringComparison.Ordinal);
        if (primaryPlayerNameIndex < 6)
        {
            yield return description;
        }
        else
        {
            yield return description[..primaryPlayerNameIndex];
            yield return description[primaryPlayerNameIndex..];
        }
    }

    private sealed record PlayTypeNode(string Name, PlayType PlayType, PlayTypeNode[] Children);

    private sealed record PlayByPlayEventRule(Func<string[], bool> IsMatch, EventViewType EventType);
}
