/*
 * Reads saved report filter state. The JSON object is deserialized as DataFilterSelectionState
 * with type-name handling, a custom binder and converters for entity ids, enums and ranges. Older
 * player fields are then folded into the current shape. BaseRunner and Fielder entries become the
 * main player when none is set, and become numbered extra player selections otherwise. Any
 * Opponents list becomes one more selection after them. Keys for these selections start at 1 and
 * rise in the order they are added.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using System;
using System.Linq;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.DataProvider
{
    /// <summary>
    /// Saved report json converter.
    /// </summary>
    public class ReportJsonConverter : JsonConverter
    {
        /// <inheritdoc />
        public override bool CanConvert(Type objectType)
        {
            // Matching is by name substring, so any type whose name contains
            // DataFilterSelectionState is routed here, not only that exact class.
            return objectType.Name.Contains("DataFilterSelectionState");
        }
        /// <inheritdoc />
        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // The object is loaded once into a JObject so that it can be deserialized again as a
            // string with separate settings, and also read for its BaseRunner, Fielder and
            // Opponents fields.
            var jsonObject = JObject.Load(reader);
            var jsonSerandSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                // Use the custom SerializationBinder
                SerializationBinder = new DataFilterSerializationBinder()
            };
            // Add needed converters
            jsonSerandSettings.Converters.Add(new EntityIdJsonConverter());
            jsonSerandSettings.Converters.Add(new EnumSafeConverter());
            jsonSerandSettings.Converters.Add(new RangeConverter());

            DataFilterSelectionState state = null;
            try
            {
                state = JsonConvert.DeserializeObject<DataFilterSelectionState>(jsonObject.ToString(), jsonSerandSettings);
            }
            catch (Exception ex)
            {
                // A deserialization failure is logged and returns null instead of propagating, so
                // a broken saved report yields no state.
                this.LogError(LogAreaBaseballClient.SavedReports, ex, "Error occurs on report deserialization.");
                return state;
            }
            // The list may be absent in stored data, and it must exist before players are appended
            // below.
            if (state.MultiplePlayersStates == null)
            {
                state.MultiplePlayersStates =
                    [
                    ];
            }

            var opponents = jsonObject["Opponents"];
            // Worked keys: with a main player already set and both BaseRunner and Fielder present,
            // those two get keys 1 and 2 and Opponents gets 3. With no main player, BaseRunner
            // becomes the main player, Fielder gets 1 and Opponents gets 2.
            var opponentsEntry = 1;

            var baseRunner = jsonObject["BaseRunner"];
            if (baseRunner != null && baseRunner.HasValues)
            {
                SetMainPlayerOrAddAsOpponent(state, baseRunner, PlayerFilterType.Baserunner, ref opponentsEntry);
            }
            var fielder = jsonObject["Fielder"];
            if (fielder != null && fielder.HasValues)
            {
                SetMainPlayerOrAddAsOpponent(state, fielder, PlayerFilterType.Fielder, ref opponentsEntry);
            }

            if (opponents != null && opponents.Values().Any())
            {
                // Opponents are typed as the reverse of the main player: hitters against a
                // pitcher, pitchers otherwise, including when no main player is set.
                var opponentState = new MultiplePlayerSelectionState
                {
                    Key = opponentsEntry,
                    PlayerType = state.Player?.PlayerType == PlayerFilterType.Pitcher ? PlayerFilterType.Hitter : PlayerFilterType.Pitcher,
                    PlayerSeasons = [.. opponents.Select(token => GetPlayerSeasonId(token))],
                };
                state.MultiplePlayersStates.Add(opponentState);
            }

            return state;
        }

        private void SetMainPlayerOrAddAsOpponent(DataFilterSelectionState state, JToken token, PlayerFilterType playerType, ref int opponentKey)
        {
            // A missing main player, or one with an empty id, counts as unset. The first token
            // reaching here fills it and also resets PlayerSeasons to that single player-season.
            if (state.Player?.Player.IsEmpty ?? true)
            {
                state.Player = new PlayerFilterSelectionState
                {
                    League = GetId(token["League"]),
                    PlayerType = playerType,
                    Player = GetId(token["Player"]),
                    Season = GetId(token["Season"]),
                    Team = GetId(token["Team"]),
                };
                state.PlayerSeasons = [new PlayerSeasonId
                    {
                        Player = state.Player.Player,
                        League = state.Player.League,
                        Season = state.Player.Season,
                        Team = state.Player.Team,
                    }];
            }
            else
            {
                state.MultiplePlayersStates.Add(new MultiplePlayerSelectionState
                {
                    Key = opponentKey,
                    PlayerType = playerType,
                    PlayerSeasons = [GetPlayerSeasonId(token)],
                });
                // The counter is passed by ref so that the caller's next entry, including the
                // Opponents selection, takes the following key.
                opponentKey++;
            }
        }

        private PlayerSeasonId GetPlayerSeasonId(JToken token)
        {
            return new PlayerSeasonId
            {
                Player = GetId(token["Player"]),
                League = GetId(token["League"]),
                Season = GetId(token["Season"]),
                Team = GetId(token["Team"]),
            };
        }

        private EntityId GetId(JToken token)
        {
            // Each referenced entity token is expected to hold an Id string and an Iid number that
            // converts to uint.
            return new EntityId((string)token["Id"], (uint)token["Iid"]);
        }

        /// <inheritdoc />
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
