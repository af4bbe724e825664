/*
 * Records one at-bat event that holds a batch of lineup changes for both teams, such as
 * substitutions, field position changes and batting-lineup moves. The mutating methods write into
 * each team's GameTeamPosition entries through SetShift or ResetAllShifts, passing this event as
 * the point where the new shift applies. GetLineupChanges reads those changes back by scanning
 * every team's positions for shifts tied to this event. That result drives the runners left on
 * base after the event and decides whether RemoveIfEmpty detaches the event from its at-bat. In
 * practice sessions, the pitcher and batter shifts come from the settable session properties
 * instead of the lineup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class CompositeLineupChange : AtBatEventBase
    {
        /// <summary>
        /// Backed by a HashSet, so adding an entry equal to one already present leaves the
        /// collection unchanged.
        /// </summary>
        public ICollection<DatabaseIdEventInfo> DatabaseIds { get; } = new HashSet<DatabaseIdEventInfo>();

        internal CompositeLineupChange(AtBat atBat, int atBatEventIndex) : base(atBat, atBatEventIndex)
        {
        }

        public override AtBatEventType AtBatEventType => AtBatEventType.LineupChange;

        public bool HiddenSubstitution { get; set; }

        /// <summary>
        /// In a bullpen session the pitcher comes from SessionPitcher, which may be null if never
        /// set; any other game uses the base lookup.
        /// </summary>
        protected override IGamePlayerShift GetPitcherShift()
        {
            return AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen) ? SessionPitcher : base.GetPitcherShift();
        }

        /// <summary>
        /// The batter comes from SessionBatter in both bullpen and batting-practice sessions, so it
        /// must be set there.
        /// </summary>
        protected override IGamePlayerShift GetBatterShift()
        {
            return AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen, PracticeSessionType.BattingPractice) ? SessionBatter : base.GetBatterShift();
        }
        
        public IGamePlayerShift SessionPitcher { get; set; }
        
        public IGamePlayerShift SessionBatter { get; set; }

        [Obsolete("Use AtBatEventType.IsPitchEvent() or check is IPitchEventEvent instead.", true)]
        public override bool IsPitchEvent => false;

        /// <summary>
        /// Re-evaluated on every access, including changes in the bat-order-0 slot; there is no
        /// cached list.
        /// </summary>
        public IEnumerable<Tuple<IGamePlayerShift, IGamePlayerShift>> LineupChanges => GetLineupChanges(true);

        /// <summary>
        /// A new runner collection is built only when a replaced player is actually on base. For
        /// example, if X is on second and the changes hold the pair (X, Y), the copy puts Y on
        /// second with Y's bat order and position. Pairs with a null side, or whose outgoing player
        /// is not on base, are skipped. With no runners, or no replaced runner, the base result is
        /// used.
        /// </summary>
        protected override IReadOnlyRunnersOnBases GetEndRunnersOnBase()
        {
            if (StartRunnersOnBase.HasRunners)
            {
                var runners = StartRunnersOnBase.Runners.Select(r => r.GamePlayer);

                if (LineupChanges.Any(c => c.Item1 != null && runners.Contains(c.Item1.GamePlayer)))
                {
                    var result = new RunnersOnBasesCollection(this, true);
                    result.CopyFrom(StartRunnersOnBase);

                    foreach (var change in LineupChanges)
                    {
                        if (change.Item1 != null && change.Item2 != null)
                        {
                            if (result.FindRunnerBase(change.Item1.GamePlayer).HasValue)
                            {
                                result.ReplacePlayer(change.Item1.GamePlayer, new GamePlayerShift(change.Item2.BatOrder, change.Item2.GamePlayer, change.Item2.Position));
                            }
                        }
                    }

                    return result;
                }
            }

            return base.GetEndRunnersOnBase();
        }

        /// <summary>
        /// The player is found or created with FieldPosition.None as the roster position. Only the
        /// shift at the given bat order gets the field position, starting at this event.
        /// </summary>
        public GamePlayer AddSubstitution(GameTeam team, int batOrder, EntityId substitutorGamePlayerId, Player substitutor, int? substitutorNumber, FieldPosition substitutorPosition)
        {
            ModelContract.RequiresArgumentNotNull(team != null, nameof(team));
            ModelContract.RequiresArgumentNotNull(substitutor != null, nameof(substitutor));

            GamePlayer substitutorGamePlayer = team.GetOrAddGamePlayer(substitutorGamePlayerId, substitutor, substitutorNumber, FieldPosition.None);
            team.GetOrAddGameTeamPosition(batOrder).SetShift(substitutorGamePlayer, substitutorPosition, this);

            return substitutorGamePlayer;
        }

        /// <summary>
        /// Keeps the player of the slot's last shift and gives it the new position. If the team has
        /// no entry for that bat order, nothing happens.
        /// </summary>
        public void ChangeFieldPosition(GameTeam team, int batOrder, FieldPosition newPosition)
        {
            ModelContract.RequiresArgumentNotNull(team != null, nameof(team));

            if (!team.GameTeamPositions.TryGetValue(batOrder, out var position))
            {
                return;
            }

            position.SetShift(position.LastShift.GamePlayer, newPosition, this);
        }

        /// <summary>
        /// Returns true only after removing this event from its at-bat, which happens when no
        /// lineup change refers to it.
        /// </summary>
        public bool RemoveIfEmpty()
        {
            if (LineupChanges.Any())
            {
                return false;
            }

            AtBat.RemoveEvent(this);

            return true;
        }

        /// <summary>
        /// Only a player with bat order zero or less is accepted. The code assumes the team has
        /// entries for bat order 0 and for the target bat order. The bat-order-0 slot is cleared
        /// before the player is placed at the target order.
        /// </summary>
        public void MovePlayerToBattingLineup(IGamePlayerShift playerShift, int batOrder, FieldPosition position)
        {
            ModelContract.RequiresArgumentNotNull(playerShift != null, nameof(playerShift));

            if (playerShift.BatOrder > 0)
            {
                throw new ArgumentException($"Player {playerShift.Player} is already in batting lineup with bat order {playerShift.BatOrder}.", nameof(playerShift));
            }

            var team = playerShift.GamePlayer.GameTeam;

            team.GameTeamPositions[0].SetShift(null, FieldPosition.None, this);
            team.GameTeamPositions[batOrder].SetShift(playerShift.GamePlayer, position, this);
        }

        /// <summary>
        /// Flattens the changes reported by every position of every non-null team, each as a pair
        /// of shift objects.
        /// </summary>
        public IEnumerable<Tuple<IGamePlayerShift, IGamePlayerShift>> GetLineupChanges(bool includeNonBatterOut)
        {
            return AtBat.InningHalf.Inning.Game.Teams
                .Where(t => t != null)
                .SelectMany(t => t.GameTeamPositions.Values)
                    .SelectMany(p => p.GetLineupChanges(this, includeNonBatterOut));
        }

        /// <summary>
        /// Does nothing when the team has no bat-order-0 entry.
        /// </summary>
        public void RemoveNonBatter(GameTeam team)
        {
            if (!team.GameTeamPositions.TryGetValue(0, out var position))
            {
                return;
            }

            position.SetShift(null, FieldPosition.None, this, false, false);
        }

        /// <summary>
        /// Resets every slot except bat order 0 to an empty shift starting at this event.
        /// </summary>
        public void RemoveAllBatters(GameTeam team)
        {
            foreach (var position in team.GameTeamPositions.Select(p => p.Value).Where(p => p.BatOrder != 0))
            {
                position.ResetAllShifts(null, FieldPosition.None, this);
            }
        }

        public override string ShortAbbreviation => "Sub";
    }
}
