/*
 * Turns database games, players and shots into heat-map games, players and shots for one team,
 * either as the shooting side or as the defending side. Build converts games first, then players,
 * then shots, handing the same game and player lists to each factory call. It then initializes the
 * games and filters the team's shots. Both views come back together in a result object.
 */
using System.Collections.Generic;
using System.Linq;
using HeatMap.Model.Entities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.Model;

namespace TelvaRia.Data.Services.HeatMap
{
    public class HeatMapModelBuilder
    {
        public static HeatMapModelBuilderResult Build(HeatMapModelBuilderInput input)
        {
            var _offensive = input.Offensive;
            var TeamID = (uint)input.TeamID;
            var _allDBGames = input.Games;
            var _allDBPlayers = input.Players;

            // Shots without a game reference are dropped before any cap is applied, so they never
            // count toward MaxProcessedShots.
            var _allDBShots = _allDBGames.SelectMany(g => g.Shots).Where(s => s.game != null).ToArray();

            // A cap of zero or below means no limit; otherwise the first N shots are kept, in game
            // order.
            if (input.MaxProcessedShots > 0)
            {
                _allDBShots = _allDBShots.Take(input.MaxProcessedShots).ToArray();
            }

            // A player is kept only if some game's player list contains their id.
            var _allDBPlayersFiltered = _allDBPlayers.Where(p => _allDBGames.Any(g => g.Players.Any(gp => gp.iPlayerId == p.iPlayerId))).ToArray();
            List<HeatMapShotPlayer> players = new List<HeatMapShotPlayer>();
            List<HeatMapShotGame> hmGames = new List<HeatMapShotGame>();

            // ToArray runs each factory call at once, so all games are converted before quarters
            // are processed and before any shot is created.
            var allGames = _allDBGames.Select(g => HeatMapShotFactory.CreateGame(g, hmGames)).ToArray();

            HeatMapShotFactory.ProcessAllGamesQuaters(hmGames);

            var allPlayers = _allDBPlayersFiltered.Select(p => HeatMapShotFactory.CreatePlayer(p, players)).ToArray();

            var _allShot = _allDBShots.Select(s =>
            {
                var hmShot = HeatMapShotFactory.CreateHeatMapShot(s, hmGames, players, TeamID);

                // In the defensive view, each shot's opponent fields are overwritten with its own
                // team's id and name.
                if (_offensive == false)
                {
                    hmShot.iOpponentTeamId = hmShot.iTeamId;
                    hmShot.strOpponentTeamName = hmShot.strTeamName;
                }

                return hmShot;
            }).ToArray();

            foreach (var game in allGames)
            {
                game.Initialize();
            }

            HeatMapShot[] _teamShots;
            if (_offensive)
            {
                _teamShots = _allShot.Where(s => s.Player != null && s.Player.iTeamId == TeamID).ToArray();
            }
            else
            {
                // The defensive view keeps shots whose player is on any other team.
                _teamShots = _allShot.Where(s => s.Player != null && s.Player.iTeamId != TeamID).ToArray();
            }

            // A shot with iFGAttempt 0 and iFTAttempt 0 is dropped; any positive field-goal
            // attempt or nonzero free-throw attempt keeps it.
            _teamShots = _teamShots.Where(s => s.iFGAttempt > 0 || s.iFTAttempt != 0).ToArray();

            return new HeatMapModelBuilderResult(allGames, allPlayers, _allShot, _teamShots);
        }
    }

    public class HeatMapModelBuilderResult
    {
        public HeatMapModelBuilderResult(IEnumerable<HeatMapShotGame> allGames, IEnumerable<HeatMapShotPlayer> allPlayers, IEnumerable<HeatMapShot> allShots, IEnumerable<HeatMapShot> teamShots)
        {
            this.AllGames = allGames;
            this.AllPlayers = allPlayers;
            this.AllShots = allShots;
            this.TeamShots = teamShots;
        }

        public IEnumerable<HeatMapShotGame> AllGames { get; }
        public IEnumerable<HeatMapShotPlayer> AllPlayers { get; }
        public IEnumerable<HeatMapShot> AllShots { get; }
        public IEnumerable<HeatMapShot> TeamShots { get; }
    }

    public class HeatMapModelBuilderInput
    {
        public HeatMapModelBuilderInput(int teamID, bool offensive, IEnumerable<Game> games, IEnumerable<Player> players)
        {
            this.TeamID = teamID;
            this.Offensive = offensive;
            this.Games = games;
            this.Players = players;
        }

        public bool Offensive { get; }
        public int TeamID { get; }
        public IEnumerable<Game> Games { get; }
        public IEnumerable<Player> Players { get; }
        /// <summary>
        /// Left at its default of 0, no cap is applied.
        /// </summary>
        public int MaxProcessedShots { get; set; }
    }
}
