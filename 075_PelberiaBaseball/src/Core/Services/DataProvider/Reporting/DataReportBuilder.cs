/*
 * Provides static helpers shared by report builders. They keep a per-report cache of players built
 * from lineup entries and convert playlist event entities into loaded game events, clips or
 * pitches. They also build filter expression strings for fielders and for out-of-zone pitches. The
 * data service and application state are resolved lazily from the Splat locator on first use. Clip
 * and pitch lookups both go through one private pass that loads each referenced game once and
 * keeps only the matching events.
 */
using Pelberia.Baseball.App;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Splat;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting
{
    /// <summary>
    /// Static helpers for report players, query expression strings and the clips behind a cell.
    /// </summary>
    internal static class DataReportBuilder
    {
        private static readonly DataMapper DataMapper = DataMapper.Instance;
        /// <summary>
        /// Lazy defers the locator lookup until a helper first needs the service, so the service
        /// only has to be registered by then.
        /// </summary>
        private static readonly Lazy<IDataService> DataService = new Lazy<IDataService>(() =>
            Splat.Locator.Current.GetService<IDataService>());

        private static readonly Lazy<IApplicationStateProvider> AppState = new Lazy<IApplicationStateProvider>(() =>
            Splat.Locator.Current.GetService<IApplicationStateProvider>());

        internal static Player GetOrAddDataPanelReportPlayer(this Dictionary<string, Player> players, LineupEntry apiPlayer, bool isBaseball)
        {
            Player player;

            // A null entry yields a fresh placeholder named UNKNOWN PLAYER with a random GUID id.
            // It is not cached, so each null call gives a distinct player.
            if (apiPlayer == null)
                player = new Player(
                    new EntityId(Guid.NewGuid().ToString(), 0), 
                    isBaseball ?
                        DbConstants.Sports.Baseball :
                        DbConstants.Sports.Softball, 
                    "UNKNOWN", 
                    "PLAYER", 
                    Hand.Unknown, 
                    Hand.Unknown, 
                    null, 
                    0, 
                    0);
            else if (!players.TryGetValue(apiPlayer.Id, out player))
            {
                // The lookup uses the lineup entry's Id while the insert uses the built player's
                // Id, so the cache depends on both being the same value.
                player = ModelBuilder.BuildPlayer(DataMapper.Map<Pelberia.Baseball.DataContracts.Source.LineupEntry>(apiPlayer), isBaseball);
                players.Add(player.Id, player);
            }

            return player;
        }

        /// <summary>
        /// The video clips of the events a playlist returned, in their games' order.
        /// </summary>
        internal static async Task<IEnumerable<VideoAsset>> ToAssets(this IEnumerable<BaseballEventEntity> events, CancellationToken cancellation = default) =>
            (await ToGameEvents(events, cancellation)).OfType<IVideoEvent>().SelectMany(e => e.Assets).ToList();

        /// <summary>
        /// The pitches of the events a playlist returned, in their games' order.
        /// </summary>
        internal static async Task<IEnumerable<IReadOnlyPitch>> ToPitches(this IEnumerable<BaseballEventEntity> events, CancellationToken cancellation = default) =>
            (await ToGameEvents(events, cancellation)).OfType<IReadOnlyPitch>().ToList();

        /// <summary>
        /// Each game the events belong to is loaded from the data source the events came from, and
        /// its events with those ids are taken.
        /// </summary>
        private static async Task<List<IAtBatEvent>> ToGameEvents(IEnumerable<BaseballEventEntity> events, CancellationToken cancellation)
        {
            var result = new List<IAtBatEvent>();
            // Events without a game id are dropped. The rest are grouped by game and data source,
            // so each game is loaded once, one after another, in the order its first event
            // appears.
            foreach (var gameEvents in (events ?? []).Where(e => e.Game?.Id != null).GroupBy(e => (e.Game.Id, e.Datasource)))
            {
                var ids = gameEvents.Select(e => e.Id).ToHashSet();
                var game = await DataService.Value.Games.LoadGameWithDetails(false, gameEvents.Key.Id, gameEvents.Key.Datasource.ToBaseballConsolidated(), isLogger: false, cancellation: cancellation);
                // Only events whose database id is in this group's set are kept, in the loaded
                // game's own order. Ids not found in the game are skipped without notice.
                result.AddRange(game.Events.Where(e => e is IDatabaseIdEvent d && d.Id != null && ids.Contains(d.Id.Id)));
            }

            return result;
        }

        internal static string GetFieldersExpression(DataFilter filter)
        {
            // With a main fielder the expression matches that one player. Otherwise the first
            // fielder-type selection among the multiple player filters supplies an In list, and if
            // there is none or it is empty the result is an empty string.
            if (filter.MainPlayerFilter.PlayerType == PlayerFilterType.Fielder)
            {
                return DataFilterStringExpression.Build(
                    "fielder",
                    filter.MainPlayerFilter.PlayerId.ToId(),
                    CompareOptions.Equal);
            }
            else
            {
                var opponents = filter.MultiplePlayersFilters.FirstOrDefault(f => f.PlayerType == PlayerFilterType.Fielder);
                if (opponents == null || opponents.IsEmpty)
                    return string.Empty;

                // Example: selected fielders A and B give a fielder In expression over their two
                // player ids.
                return DataFilterStringExpression.Build(
                    "fielder",
                    CompareOptions.In,
                    opponents.Selected.Select(id => id.Player.ToId()).ToArray());
            }
        }

        internal static string GetOutOfZonesExpression()
        {
            // The out-of-zone options are each mapped to a zone number and sorted, so the
            // expression is the same whatever order the map yields them in.
            return DataFilterStringExpression.Build(
                    "zone",
                    CompareOptions.In,
                    InZoneFilter.ZoneOptionMap[InZoneOption.OutOfZone]
                        .Select(f => (int)InZoneFilter.MapZones(f))
                        .OrderBy(o => o)
                        .ToArray());
        }
    }
}
