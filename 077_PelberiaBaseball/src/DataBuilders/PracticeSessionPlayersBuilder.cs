/*
 * Loads stored practice session players onto the session. Each record with a side and a player
 * goes onto the home or away team, and records whose Lineup is None are also gathered into shift
 * infos for the starting lineups. Lineups are changed once, after the whole loop, and then
 * PlayersUpdated is raised so listeners see the final state. A failure with a single record or
 * position is reported and skipped. Any other failure is reported by
 * TryToBuildPracticeSessionPlayers, which then returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Sport;
using static System.CommonContract;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;

namespace Pelberia.Baseball.DataBuilders
{
    /// <summary>
    ///     Practice session players builder: puts the stored session players on the session's
    ///     teams and sets the starting lineups, the way GamePlayersBuilder does for a game.
    /// </summary>
    public sealed class PracticeSessionPlayersBuilder : GameBuilderBase
    {
        private readonly PracticeSession                     _session;
        private readonly IEnumerable<PracticeSessionPlayer>  _rPlayers;

        public PracticeSessionPlayersBuilder(PracticeSession session, IEnumerable<PracticeSessionPlayer> rPlayers)
            : base(DataSourceType.Pelberia)
        {
            RequiresArgumentNotNull(session != null, nameof(session));
            RequiresArgumentNotNull(rPlayers != null, nameof(rPlayers));

            _session  = session;
            _rPlayers = rPlayers;
        }

        private FieldPosition ConvertPosition(MonikerRef position)
        {
            try
            {
                // A position that cannot be converted is reported and becomes FieldPosition.None,
                // so one bad position does not drop the player.
                return position.ToFieldPosition(_session.IsBaseball());
            }
            catch (Exception ex)
            {
                ReportError(_session, "Failed to build field position.", ex, position);
                return FieldPosition.None;
            }
        }

        private void BuildPracticeSessionPlayers()
        {
            var lineups = new List<IGamePlayerShiftInfo>();

            // Records without IsHome or Player are skipped without a report, since neither the
            // side nor the player could be built.
            foreach (var dbPlayer in _rPlayers.Where(p => p.IsHome != null && p.Player != null))
            {
                var side = dbPlayer.IsHome.Value ? GameTeamType.Home : GameTeamType.Away;
                try
                {
                    var team = dbPlayer.IsHome.Value ? _session.HomeTeam : _session.AwayTeam;
                    // The team player gets CustomPosition; the lineup entry below takes both
                    // Position and CustomPosition.
                    var gPlayer = team.GetOrAddGamePlayer(dbPlayer.BuildEntityId(), dbPlayer.Player.BuildPlayer(), dbPlayer.Number, ConvertPosition(dbPlayer.CustomPosition));
                    gPlayer.IsManuallyAdded = dbPlayer.UserCreated;
                }
                catch (Exception lastError)
                {
                    ReportError(_session, "Failed to build practice session player.", lastError, dbPlayer);
                    // A record that failed to join its team is also kept out of the lineups.
                    continue;
                }

                if (dbPlayer.Lineup == BaseballLineupType.None)
                {
                    // The lineup entry builds its player again from the stored record.
                    lineups.Add(new GamePlayerShiftInfo(side,
                                                        dbPlayer.BatOrder,
                                                        dbPlayer.Player.BuildPlayer(),
                                                        ConvertPosition(dbPlayer.Position),
                                                        ConvertPosition(dbPlayer.CustomPosition),
                                                        dbPlayer.Number));
                }
            }

            // Called even when no record qualified, in which case an empty list is passed.
            _session.ChangeStartingLineups(lineups);
            _session.PlayersUpdated.OnNext(System.Reactive.Unit.Default);
        }

        public bool TryToBuildPracticeSessionPlayers()
        {
            try
            {
                BuildPracticeSessionPlayers();
                return true;
            }
            catch (Exception lastError)
            {
                ReportError(_session, "Failed to build practice session players.", lastError, this);
                return false;
            }
        }
    }
}
