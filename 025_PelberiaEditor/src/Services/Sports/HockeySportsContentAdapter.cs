/*
 * Enriches hockey clips by filling the event-data cache with the game date, an away@home game
 * description, a team name and a player name, and by turning a "result" cache entry into a user
 * tag plus a clip color. The constructor loads all tag hierarchies once and keeps the ids of the
 * player and team hierarchies, which the team and player builders use as a fallback when the event
 * data has no "team" or "player" entry. It also keeps the other hierarchy, under which result tags
 * are created. The base adapter calls ProcessInner after copying event data into the cache, so the
 * "result" read here can come from the clip's event data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Serilog;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using Pelberia.Editor.Data.Model;
using static Pelberia.Editor.Model.Constants;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Services.Sports
{
    /// <summary>
    /// Handles specific requirements for content types that are sport specific and live in hockey games
    /// </summary>
    public class HockeySportsContentAdapter : SportsContentAdapter
    {
        private readonly IdFactory _idFactory;
        private readonly ITagHierarchyRepository _tagHierarchyRepository;

        /// <summary>
        /// These id sets are built once in the constructor, so hierarchies added to the repository
        /// afterwards are not recognized as player or team hierarchies by this instance.
        /// </summary>
        private readonly HashSet<string> _playerHierarchyIds;
        private readonly HashSet<string> _teamHierarchyIds;
        private Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy _userTagsHierarchy;

        /// <summary>
        /// Create instances of a hockey sports content adapter
        /// </summary>
        public HockeySportsContentAdapter(IdFactory idFactory, ITagHierarchyRepository tagHierarchyRepository)
        {
            _idFactory = idFactory;
            _tagHierarchyRepository = tagHierarchyRepository;

            var allTagHierarchies = tagHierarchyRepository.Get();
            _playerHierarchyIds = new HashSet<string>(allTagHierarchies.GetPlayerHierarchies().Select(h => h.Id));
            _teamHierarchyIds = new HashSet<string>(allTagHierarchies.GetTeamHierarchies().Select(h => h.Id));
            _userTagsHierarchy = allTagHierarchies.GetOtherHierarchy();
        }

        /// <inheritdoc/>
        public override string Sport => "Hockey";

        /// <inheritdoc/>
        public override void ProcessInner(CustomerClipState clip, IDictionary<string, object> eventData)
        {
            var game = clip.Data.CustomerClip?.Game;
            var cacheData = clip.EventDataCache;

            BuildGameDateField(cacheData, game);
            BuildGameDescriptionField(cacheData, game);

            // The clip's tags are passed in so the team and player builders can fall back to an
            // existing tag when the event data lacks the entry.
            BuildTeamPossessionField(cacheData, eventData, clip.Data.Tags);
            BuildPlayerNameField(cacheData, eventData, clip.Data.Tags);

            // Result tags are added only when the clip has no SportEventTag yet, and a result tag
            // already on the clip is not added again, so repeated processing does not add duplicates.
            if (clip.Data.Tags == null || !clip.Data.Tags.Any(t => t is SportEventTag))
            {
                var tagsAndColor = GetTagsAndColor(cacheData, eventData, game);
                if (tagsAndColor != null)
                {
                    if (clip.Data.Tags == null)
                    {
                        clip.Data.Tags = new List<EventTag>();
                    }
                    // Skips a new tag when the clip already has a user tag with the same hierarchy
                    // id and text, for example an existing "Goal" user tag under the same
                    // hierarchy.
                    clip.Data.Tags.AddRange(tagsAndColor.Item1.Where(n => !clip.Data.Tags.Any(t => t.IsUserTag && t.TagHierarchyId == n.TagHierarchyId && t.Text == n.Text)));
                    if (clip.Data.CustomerClip != null)
                    {
                        // The color is set even when every new tag was filtered out as a
                        // duplicate, and it is null for a result type that GetEventColor does not
                        // know.
                        clip.Data.CustomerClip.Color = tagsAndColor.Item2;
                    }
                }
            }
        }

        /// <summary>
        /// An event "player" entry takes precedence: its name comes from a parsed PlayerRef, or
        /// else from the dictionary's "Name"/"name" entry, and it is written even if empty. Without
        /// that entry, the text of the first tag from a player hierarchy is used. With no such tag
        /// nothing is written, so a later pass can still fill the key.
        /// </summary>
        private void BuildPlayerNameField(IDictionary<string, object> cacheData, IDictionary<string, object> eventData, List<EventTag> tags)
        {
            if (eventData == null || cacheData.ContainsKey(ClipMetaDataKeys.Common.PlayerName))
            {
                return;
            }

            if (eventData.TryGetValue("player", out var data))
            {
                var playerName = string.Empty;
                if (data is IDictionary<string, object> dict)
                {
                    playerName = GetField("Name", dict) ?? GetField("name", dict);
                }

                var player = JsonConvert.DeserializeObject<PlayerRef>(data.ToString(), new JsonSerializerSettings
                {
                    Error = (s, args) =>
                    {
                        Log.Logger.Warning("Failed to deserialize data for a hockey clip for player");
                        // Handling the error turns a malformed value into a logged warning instead
                        // of an exception.
                        args.ErrorContext.Handled = true;
                    }
                });
                if (player != null)
                {
                    playerName = player.Name;
                }

                cacheData[ClipMetaDataKeys.Common.PlayerName] = playerName;
            }
            else
            {
                if (tags != null && tags.Any())
                {
                    var player = tags.FirstOrDefault(t => _playerHierarchyIds.Contains(t.TagHierarchyId));
                    if (player != null)
                    {
                        cacheData[ClipMetaDataKeys.Common.PlayerName] = player.Text;
                    }
                }
            }
        }

        private void BuildGameDateField(IDictionary<string, object> cacheData, GameRef game)
        {
            if (game == null || cacheData.ContainsKey(ClipMetaDataKeys.Common.GameDate))
            {
                return;
            }

            cacheData[ClipMetaDataKeys.Common.GameDate] = game.Date;
        }

        private void BuildGameDescriptionField(IDictionary<string, object> cacheData, GameRef game)
        {
            if (game == null || cacheData.ContainsKey(ClipMetaDataKeys.Common.GameDescription))
            {
                return;
            }

            // Both teams are needed; if either is missing the description stays unset and is tried
            // again on the next pass.
            if (game.AwayTeam == null || game.HomeTeam == null)
            {
                return;
            }

            // An away team named "North" and a home team named "South" give "North@South".
            var gameDescription = $"{game.AwayTeam.Name}@{game.HomeTeam.Name}";

            cacheData[ClipMetaDataKeys.Common.GameDescription] = gameDescription;
        }

        /// <summary>
        /// Uses the same precedence as BuildPlayerNameField, with the event "team" entry, a TeamRef
        /// and the first tag from a team hierarchy, and writes the Team key.
        /// </summary>
        private void BuildTeamPossessionField(IDictionary<string, object> cacheData, IDictionary<string, object> eventData, List<EventTag> tags)
        {
            if (eventData == null || cacheData.ContainsKey(ClipMetaDataKeys.Common.Team))
            {
                return;
            }

            if (eventData.TryGetValue("team", out var data))
            {
                var teamName = string.Empty;
                if (data is IDictionary<string, object> dict)
                {
                    teamName = GetField("Name", dict) ?? GetField("name", dict);
                }

                var team = JsonConvert.DeserializeObject<TeamRef>(data.ToString(), new JsonSerializerSettings
                {
                    Error = (s, args) =>
                    {
                        Log.Logger.Warning("Failed to deserialize data for a hockey clip for team");
                        args.ErrorContext.Handled = true;
                    }
                });
                if (team != null)
                {
                    teamName = team.Name;
                }

                cacheData[ClipMetaDataKeys.Common.Team] = teamName;
            }
            else
            {
                if (tags != null && tags.Any())
                {
                    var team = tags.FirstOrDefault(t => _teamHierarchyIds.Contains(t.TagHierarchyId));
                    if (team != null)
                    {
                        cacheData[ClipMetaDataKeys.Common.Team] = team.Text;
                    }
                }
            }
        }

        // Result
        private Tuple<IEnumerable<EventTag>, string> GetTagsAndColor(IDictionary<string, object> cacheData, IDictionary<string, object> eventData, GameRef game)
        {
            // The result text serves as both the tag text and the key for the color lookup.
            var eventColor = "";
            var tags = new List<EventTag>();

            if (cacheData.TryGetValue("result", out var typeData))
            {
                eventColor = typeData.ToString();
                // A fresh id and node id are generated on every call, so duplicates cannot be
                // detected by id; ProcessInner compares hierarchy and text instead.
                tags.Add(
                    new EventTag
                    {
                        Id = _idFactory.CreateId(),
                        Text = typeData.ToString(),
                        NodeId = Guid.NewGuid().ToString(),
                        TagHierarchyId = _userTagsHierarchy.Id,
                        IsUserTag = true
                    });
            }

            // A null return tells ProcessInner to leave tags and color untouched when no result is
            // cached.
            if (!tags.Any())
            {
                return null;
            }

            // Distinct with EventTagComparer removes duplicates among the new tags; with a single
            // result entry there is at most one tag.
            return new Tuple<IEnumerable<EventTag>, string>(
                tags.Distinct(EventTagComparer.Instance),
                GetEventColor(eventColor));

        }

        /// <summary>
        /// Maps a hockey result type to a hex color string. Matching is exact and case-sensitive,
        /// so "goal" or an unknown type yields null.
        /// </summary>
        private static string GetEventColor(string type)
        {
            switch (type)
            {
                case "Goal":
                    return "#36CC4E";
                case "Blocked Shot":
                    return "#AAAAAA";
                case "Missed Shot":
                    return "#FFFFFF";
                case "Shot On Goal":
                    return "#6CA3E6";
                case "Hit":
                    return  "#FF0000";
                case "Giveaway":
                    return "#800080";
                case "Takeaway":
                    return "#FFA500";
                case "Penalty":
                    return "#FFFF00";
                default:
                    return null;
            }
        }
    }
}
