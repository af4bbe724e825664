/*
 * Turns an imported text code into event tags for a sport event. Codes that start with one of four
 * fixed prefixes yield one or two outcome tags from a fixed hierarchy, followed by a team user tag
 * built from the rest of the code. Any other text yields a single default user tag. Every tag
 * carries the same event reference.
 */
using System.Collections.Generic;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Infrastructure.Services.Content.Import
{
    public static class BralavanTagMapper
    {
        /// <summary>
        /// This is a lazy iterator, so nothing runs until the result is enumerated, and a null code
        /// throws on the first MoveNext rather than at the call. Prefix checks are ordinal and
        /// case-sensitive, the first match wins, and yield break stops further tags; "Score +1 |
        /// Home" yields FTM, then FTA, then a team tag "Home".
        /// </summary>
        public static IEnumerable<EventTag> MapTextToEventTags(string code, SportEventRef sportEventRef)
        {
            if (code.StartsWith("Score +1 |", StringComparison.Ordinal))
            {
                yield return HierarchyTagOutcome(sportEventRef, "FTM", "5e456a24cdfb44a81c4b2c45");
                yield return HierarchyTagOutcome(sportEventRef, "FTA", "5e456a24cdfb44a81c4b2c43");
                // Replace strips every occurrence of the prefix, not only the leading one, and
                // Trim drops the spaces, so "Score +1 | Home" gives "Home" and a code that is only
                // the prefix gives an empty team text.
                var team = code.Replace("Score +1 |", string.Empty).Trim();
                yield return UserTagTeam(team, sportEventRef);
                yield break;
            }

            if (code.StartsWith("Score +2 |", StringComparison.Ordinal))
            {
                yield return HierarchyTagOutcome(sportEventRef, "2FGM", "5e456a24cdfb44a81c4b2c3f");
                yield return HierarchyTagOutcome(sportEventRef, "2FGA", "5e456a24cdfb44a81c4b2c3d");
                var team = code.Replace("Score +2 |", string.Empty).Trim();
                yield return UserTagTeam(team, sportEventRef);
                yield break;
            }

            if (code.StartsWith("Score +3 |", StringComparison.Ordinal))
            {
                yield return HierarchyTagOutcome(sportEventRef, "3FGM", "5e456a24cdfb44a81c4b2c42");
                yield return HierarchyTagOutcome(sportEventRef, "3FGA", "5e456a24cdfb44a81c4b2c40");
                var team = code.Replace("Score +3 |", string.Empty).Trim();
                yield return UserTagTeam(team, sportEventRef);
                yield break;
            }

            if (code.StartsWith("Foul |", StringComparison.Ordinal))
            {
                yield return HierarchyTagOutcome(sportEventRef, "Foul", "5e456a24cdfb44a81c4b2c50");
                var team = code.Replace("Foul |", string.Empty).Trim();
                yield return UserTagTeam(team, sportEventRef);
                yield break;
            }

            // An unmatched code becomes one user tag holding the whole code, untrimmed.
            yield return UserTag(code, sportEventRef);
        }

        /// <summary>
        /// Each call draws a new random NodeId as 32 hex digits ("N" format), so two tags with
        /// equal text still get distinct node ids.
        /// </summary>
        private static EventTag UserTag(string text, SportEventRef sportEventRef)
        {
            return new EventTag()
            {
                Text = text,
                IsUserTag = true,
                TagHierarchyId = "5e456a2a663c6b5fc446a622", // Default user tag
                NodeId = Guid.NewGuid().ToString("N"),
                Event = sportEventRef
            };
        }

        /// <summary>
        /// Same shape as UserTag, but filed under its own hierarchy id so team names stay apart
        /// from default user tags.
        /// </summary>
        private static EventTag UserTagTeam(string team, SportEventRef sportEventRef)
        {
            return new EventTag()
            {
                Text = team,
                IsUserTag = true,
                TagHierarchyId = "5e456a27663c6b5fc446a61a",
                NodeId = Guid.NewGuid().ToString("N"),
                Event = sportEventRef
            };
        }

        /// <summary>
        /// Outcome tags are not user tags, and their NodeId is passed in rather than generated, so
        /// a given outcome always maps to the same node.
        /// </summary>
        private static EventTag HierarchyTagOutcome(SportEventRef sportEventRef, string text, string nodeId)
        {
            return new EventTag()
            {
                Text = text,
                IsUserTag = false,
                TagHierarchyId = "5e456a29663c6b5fc446a61f", // Outcomes
                NodeId = nodeId,
                Event = sportEventRef
            };
        }
    }
}
