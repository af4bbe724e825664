/*
 * Builds or refreshes a Game model from stored game, player, umpire and event records.
 * LoadGameDetails converts a consolidated Datasource to DataSourceType and delegates to
 * LoadGameDetailsEx. That method creates the game when none is passed, applies logging
 * configuration, camera location and annotation, and clears the game. It then rebuilds players and
 * umpires, marks teams for collegiate home and away sources, and builds events only when a source
 * type is known.
 */
using System.Linq;
using System.Collections.Generic;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;

using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.DataContracts.Operations;
using Pelberia.Baseball.DataContracts.Annotations;
using Pelberia.Baseball.DataContracts.Baseball;

using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Game = Pelberia.Baseball.Model.Games.Game;
using PitchCameraLocation = Pelberia.Baseball.Model.Games.PitchCameraLocation;

namespace Pelberia.Baseball.DataBuilders
{
    public static class GameBuilder
    {
        public static Game LoadGameDetails(
            Game game,
            Datasource? dataSource,
            BatballGame dbGame,
            BaseballTeamLoggerBaseballGameAnnotation dbGameAnnotation,
            PitchCameraLocation pitchCameraLocation,
            IEnumerable<BatballGamePlayer> dbPlayers,
            IEnumerable<BaseballGameUmpire> dbUmpires,
            IEnumerable<BatballEventEntity> dbEvents,
            BatBallLoggerGameLoggingConfiguration dbGameLoggingConfiguration = null,
            bool includeTrackManFields = true)
        {
            // A null Datasource stays null here, which later skips event building; an unmapped
            // value throws from ToBaseballConsolidated.
            return LoadGameDetailsEx(
                game,
                dataSource?.ToBaseballConsolidated(),
                dbGame,
                dbGameAnnotation,
                pitchCameraLocation,
                dbPlayers,
                dbUmpires,
                dbEvents,
                dbGameLoggingConfiguration,
                includeTrackManFields);
        }

        public static Game LoadGameDetailsEx(
            Game game,
            DataSourceType? dataSource,
            BatballGame dbGame,
            BaseballTeamLoggerBaseballGameAnnotation dbGameAnnotation,
            PitchCameraLocation dbPitchCameraLocation,
            IEnumerable<BatballGamePlayer> dbPlayers,
            IEnumerable<BaseballGameUmpire> dbUmpires,
            IEnumerable<BatballEventEntity> dbEvents,
            BatBallLoggerGameLoggingConfiguration dbGameLoggingConfiguration,
            bool includeTrackManFields = true)
        {
            // With no game and no stored game there is nothing to build, so null is returned;
            // otherwise a game is built from dbGame.
            if (game == null)
                if (dbGame == null)
                    return null;
                else
                    game = ModelBuilder.BuildGame(dbGame, new Common.TimeZonesProvider());

            // Guards against BuildGame itself yielding null.
            if (game == null)
                return null;

            game.SetLoggingConfiguration(ModelBuilder.BuildGameLoggingConfiguration(dbGameLoggingConfiguration));
            game.PitchCameraLocation = dbPitchCameraLocation;
            if (dbGameAnnotation != null)
                ModelBuilder.BuildGameAnnotation(game, dbGameAnnotation);
            // Clear runs after configuration, camera location and annotation are applied and
            // before players, umpires and events are rebuilt.
            game.Clear();

            var gamePlayersBuilder = new GamePlayersBuilder(
                game,
                dataSource ?? DataSourceType.BaseballCollegiateSynergyAwayGame,
                dbPlayers,
                dbUmpires);
            gamePlayersBuilder.TryToBuildGamePlayers();
            gamePlayersBuilder.TryToBuildGameUmpires();

            // Only the four collegiate home and away values match, not BaseballCollegiateAsaGame;
            // a match implies a value, so dataSource.Value cannot throw.
            if (dataSource is DataSourceType.BaseballCollegiateAsaAwayGame or DataSourceType.BaseballCollegiateSynergyAwayGame ||
                dataSource is DataSourceType.BaseballCollegiateAsaHomeGame or DataSourceType.BaseballCollegiateSynergyHomeGame)
            {
                game.HomeTeam.DataSourceType = dataSource.Value;
                game.AwayTeam.DataSourceType = dataSource.Value;
                game.AwayTeam.OriginalGamePlayers = game.AwayTeam.Players;
                game.HomeTeam.OriginalGamePlayers = game.HomeTeam.Players;
            }

            if (dataSource.HasValue)
            {
                // dbEvents is only enumerated here, so it may be null when dataSource is null;
                // otherwise ToArray throws ArgumentNullException on null.
                var builderEvents = new GameEventsBuilder(dataSource.Value, game, dbGame, dbEvents.ToArray(), includeTrackManFields);
                var bEvents = builderEvents.BuildEvents();

                game.ForceSaveEvents = bEvents;
            }

            return game;
        }
    }
}
