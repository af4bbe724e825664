/*
 * Fills a football clip's event-data cache with the game date and with display names for the
 * defensive and offensive teams and for the ball carrier, kicker and returner. The base adapter's
 * Process copies the recovered event data into the cache and then calls ProcessInner, so each
 * builder here reads the raw event entry and writes a derived name key beside it. Every builder
 * skips a key already present in the cache, so processing a clip again keeps earlier values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Serilog;
using Pelberia.Data;
using static Pelberia.Editor.Model.Constants;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Pelberia.Editor.Services.Sports
{
    /// <summary>
    /// Handles specific requirements for content types that are sport specific and live in football games
    /// </summary>
    public class FootballSportsContentAdapter : SportsContentAdapter
    {
        /// <inheritdoc/>
        public override string Sport => "Football";

        /// <inheritdoc/>
        public override void ProcessInner(CustomerClipState clip, IDictionary<string, object> eventData)
        {
            var game = clip.Data.CustomerClip?.Game;
            var cacheData = clip.EventDataCache;

            BuildGameDateField(cacheData, game);
            BuildTeamField(cacheData, eventData, ClipMetaDataKeys.Football.DefTeam, ClipMetaDataKeys.Football.DefTeamName);
            BuildTeamField(cacheData, eventData, ClipMetaDataKeys.Football.OffTeam, ClipMetaDataKeys.Football.OffTeamName);

            BuildPlayerNameField(cacheData, eventData, ClipMetaDataKeys.Football.BallCarrier, ClipMetaDataKeys.Football.BallCarrierName);
            BuildPlayerNameField(cacheData, eventData, ClipMetaDataKeys.Football.Kicker, ClipMetaDataKeys.Football.KickerName);
            BuildPlayerNameField(cacheData, eventData, ClipMetaDataKeys.Football.Returner, ClipMetaDataKeys.Football.ReturnerName);
        }

        /// <summary>
        /// Shares its name-resolution steps with BuildTeamField: a name read from a dictionary's
        /// "Name" or "name" entry is the fallback, and a PlayerRef parsed from the value's text
        /// overrides it when parsing yields an object. If the event has no entry for the key, no
        /// name is written.
        /// </summary>
        private void BuildPlayerNameField(IDictionary<string, object> cacheData, IDictionary<string, object> eventData, string key, string nameKey)
        {
            if (eventData == null || cacheData.ContainsKey(nameKey))
            {
                return;
            }

            if (!eventData.TryGetValue(key, out var data))
            {
                return;
            }

            var playerName = string.Empty;
            if (data is IDictionary<string, object> dict)
            {
                playerName = GetField("Name", dict) ?? GetField("name", dict);
            }

            var player = JsonConvert.DeserializeObject<PlayerRef>(data.ToString(), new JsonSerializerSettings
            {
                Error = (s, args) =>
                {
                    Log.Logger.Warning("Failed to deserialize data for a football clip for player");
                    // Marking the error handled keeps a malformed value from throwing out of
                    // ProcessInner, so the failure is only logged as a warning.
                    args.ErrorContext.Handled = true;
                }
            });
            if (player != null)
            {
                playerName = player.Name;
            }

            // The name key is written even when no name was found, so it can hold an empty string
            // or null, and later calls then skip it.
            cacheData[nameKey] = playerName;
        }

        private void BuildGameDateField(IDictionary<string, object> cacheData, GameRef game)
        {
            if (game == null || cacheData.ContainsKey(ClipMetaDataKeys.Common.GameDate))
            {
                return;
            }

            cacheData[ClipMetaDataKeys.Common.GameDate] = game.Date;
        }

        /// <summary>
        /// Follows the same steps as BuildPlayerNameField but parses a TeamRef, and is called once
        /// for the defensive and once for the offensive team key.
        /// </summary>
        private void BuildTeamField(IDictionary<string, object> cacheData, IDictionary<string, object> eventData, string key, string nameKey)
        {
            if (eventData == null || cacheData.ContainsKey(nameKey))
            {
                return;
            }

            if (!eventData.TryGetValue(key, out var data))
            {
                return;
            }

            var value = string.Empty;
            if (data is IDictionary<string, object> dict)
            {
                value = GetField("Name", dict) ?? GetField("name", dict);
            }

            var team = JsonConvert.DeserializeObject<TeamRef>(data.ToString(), new JsonSerializerSettings
            {
                Error = (s, args) =>
                {
                    Log.Logger.Warning("Failed to deserialize data for a football clip for team");
                    args.ErrorContext.Handled = true;
                }
            });
            if (team != null)
            {
                value = team.Name;
            }

            cacheData[nameKey] = value;
        }
    }
}
