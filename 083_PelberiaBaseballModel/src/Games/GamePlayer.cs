/*
 * Represents one player's participation in a game for one team, with fixed identity, number and
 * roster position. Most of its queries are derived on each call rather than stored. Pitches are
 * filtered from the game, at-bats from the team's offensive or defensive at-bats, and shifts from
 * the team's GameTeamPosition entries. The ordered Shifts sequence is the basis for the
 * starting-lineup check, the before and after lookups, and the guard in Remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class GamePlayer : Entity, IReadOnlyGamePlayer
    {
        public GamePlayer(EntityId id, GameTeam gameTeam, Player player, int? number, FieldPosition rosterPosition)
        {
            Id = id;
            GameTeam = gameTeam;
            Player = player;
            Number = number;
            RosterPosition = rosterPosition;
        }

        public Player Player { get; }

        public GameTeam GameTeam { get; }

        public int? Number { get; }

        public FieldPosition RosterPosition { get; }

        public PracticeSessionPlayerType PracticeSessionPlayerType { get; set; }

        IReadOnlyGameTeam IReadOnlyGamePlayer.GameTeam => GameTeam;
        
        public bool IsManuallyAdded { get; set; }

        /// <summary>
        /// Each of these queries rescans the game or team on every enumeration, so repeated use in
        /// loops costs a full pass each time.
        /// </summary>
        public IEnumerable<Pitch> PitchesAsPitcher => GameTeam.Game.Pitches
            .Where(p => p.PitcherShift.GamePlayer == this);

        public IEnumerable<Pitch> PitchesAsBatter => GameTeam.Game.Pitches
            .Where(p => p.BatterShift.GamePlayer == this);

        public IEnumerable<AtBat> AtBatsAsPitcher => GameTeam.DefenceAtBats
            .Where(ab => ab.PitchEvents.Any(p => p.PitcherShift.GamePlayer == this));

        public IEnumerable<AtBat> AtBatsAsBatter => GameTeam.OffenceAtBats
            .Where(ab => ab.PitchEvents.Any(p => p.BatterShift.GamePlayer == this));

        public IEnumerable<AtBat> AtBatsAsFielder => GameTeam.DefenceAtBats
            .Where(ab => ab.PitchEvents.SelectMany(pe => pe.FielderActions).Any(f => f.FielderShift.GamePlayer == this));

        /// <summary>
        /// An at-bat counts if the player was on base at the start of any of its pitch events.
        /// </summary>
        public IEnumerable<AtBat> AtBatsAsBaserunner => GameTeam.OffenceAtBats
            .Where(ab => ab.PitchEvents.Any(pe => pe.StartRunnersOnBase.HasRunner(this)));

        public IEnumerable<AtBat> AtBatsAsCatcher => GameTeam.DefenceAtBats
            .Where(ab => ab.PitchEvents.Any(p => p.CatcherShift?.GamePlayer == this));

        /// <summary>
        /// Collects this player's shifts from every position slot and sorts them with a comparer
        /// that calls CompareTo against the other shift's Start.
        /// </summary>
        public IEnumerable<IGamePlayerShift> Shifts => GameTeam.GameTeamPositions.Values
            .SelectMany(p => p.FindGamePlayerShifts(this))
            .OrderBy(sh => sh, new FuncComparer<GamePlayerShiftEx>((x, y) => x == null ? y?.CompareTo(null) ?? 0 : x.CompareTo(y?.Start)));

        public bool IsStartingLineupPlayer => StartingLineupShift != null;

        /// <summary>
        /// Takes the first shift in Shifts order and returns it only if it is marked as a
        /// starting-lineup shift. A player whose first shift began later returns null.
        /// </summary>
        public IGamePlayerShift StartingLineupShift
        {
            get
            {
                var sh = Shifts.Cast<GamePlayerShiftEx>().FirstOrDefault();

                return sh != null && sh.IsStartingLineupShift ? sh : null;
            }
        }

        public override string ToString()
        {
            return Player.ToString();
        }

        /// <summary>
        /// Returns the shift that was active before the specified at-bat event.
        /// </summary>
        public IGamePlayerShift GetShiftBefore(IAtBatEvent @event)
        {
            // Relies on Shifts being ordered. A shift with no Start counts as earlier than any
            // event, and the last qualifying shift wins.
            return Shifts.OfType<GamePlayerShiftEx>().LastOrDefault(sh => sh.Start == null || sh.Start.CompareTo(@event) < 0);
        }

        /// <summary>
        /// Returns the shift that was active after the specified at-bat event. If the shift is not found,
        /// the last shift is returned.
        /// </summary>
        public IGamePlayerShift GetShiftAfter(IAtBatEvent @event)
        {
            // Finds the first shift that starts at or after the event; when none exists, the last shift
            // is returned instead.
            var shift = Shifts.OfType<GamePlayerShiftEx>().SkipWhile(sh => sh.Start == null || sh.Start.CompareTo(@event) < 0).FirstOrDefault();

            // Falls back to the last shift of any kind, or null when the player has no shifts.
            return shift ?? Shifts.LastOrDefault();
        }

        /// <summary>
        /// Shifts must be removed first. Any remaining shift makes this throw instead of detaching
        /// the player from the team.
        /// </summary>
        public void Remove()
        {
            if (Shifts.Any())
            {
                throw new InvalidOperationException("Cannot remove " + GameTeam.Team.ShortName + " player " 
                    + Player.FullName + " because he has shifts.");
            }

            GameTeam.Remove(this);
        }
    }
}
