/*
 * Inning models one numbered inning of a game as a top half and a bottom half, and derives its
 * event, pitch and neighbouring-inning views by walking those halves and the owning game's inning
 * list. The swap path goes through each recorded event and rebinds its pitcher, catcher, batter,
 * base runners, tagged runners and fielders to shifts from the lineups in effect before that
 * event. It matches by position or by bat order, and it returns a readable message for each role
 * it cannot match. A runner mapping dictionary passed by ref carries resolved runners from one
 * event to the next. Innings compare by DisplayIndex. ValidateIntegrity checks that index against
 * the game and then hands a shared running pitch number to both halves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Ordering by both CompareTo overloads depends only on DisplayIndex, which the neighbour
    /// queries and ValidateIntegrity treat as a 1-based position in Game.Innings.
    /// </summary>
    public sealed class Inning : ReactiveObject, IComparable<Inning>, IReadOnlyInning, IComparable<IReadOnlyInning>
    {
        /// <summary>
        /// Both halves are created here with a back-reference to this inning, so Top and Bottom are
        /// never null and never replaced.
        /// </summary>
        internal Inning(Game game, int displayIndex)
        {
            Game = game;
            DisplayIndex = displayIndex;
            Top = new InningHalf(this, InningHalfKind.Top);
            Bottom = new InningHalf(this, InningHalfKind.Bottom);
        }

        public Game Game { get; }

        /// <summary>
        /// ValidateIntegrity expects Game[DisplayIndex] to return this same instance.
        /// </summary>
        public int DisplayIndex { get; }

        public InningHalf Top { get; }

        public InningHalf Bottom { get; }

        /// <summary>
        /// Yields Top before Bottom, which is playing order; it is re-evaluated on every
        /// enumeration.
        /// </summary>
        public IEnumerable<InningHalf> Halves
        {
            get
            {
                yield return Top;
                yield return Bottom;
            }
        }

        public IEnumerable<InningHalf> HalvesReversed
        {
            get
            {
                yield return Bottom;
                yield return Top;
            }
        }

        /// <summary>
        /// Only Top and Bottom are valid; None or any other enum value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public InningHalf this[InningHalfKind inningKind]
        {
            get
            {
                switch (inningKind)
                {
                    case InningHalfKind.Top:
                        return Top;
                    case InningHalfKind.Bottom:
                        return Bottom;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(inningKind), inningKind,
                            $"Value must not be {InningHalfKind.None}.");
                }
            }
        }

        public bool IsEmpty => Top.IsEmpty && Bottom.IsEmpty;

        public bool HasEvents => Events.Any();

        /// <summary>
        /// True when any later inning has at least one event; for inning 3 of 9 it checks innings 4
        /// through 9.
        /// </summary>
        public bool HasEventsAfter => NextInnings.Any(i => i.HasEvents);

        /// <summary>
        /// Relies on Game.Innings being in display order from 1; inning 3 yields the first two
        /// innings, and inning 1 yields none.
        /// </summary>
        public IEnumerable<Inning> PreviousInnings => Game.Innings.Take(DisplayIndex - 1);

        public IEnumerable<Inning> PreviousInningsReversed
        {
            get
            {
                // Walks indices downward through the game indexer and skips null results; inning 4
                // asks for Game[3], Game[2], then Game[1].
                for (var i = DisplayIndex - 1; i > 0; i--)
                {
                    var inning = Game[i];
                    if (inning != null)
                    {
                        yield return inning;
                    }
                }
            }
        }

        /// <summary>
        /// Skipping DisplayIndex items leaves the later innings; for inning 3 of 9 this yields
        /// innings 4 to 9.
        /// </summary>
        public IEnumerable<Inning> NextInnings => Game.Innings.Skip(DisplayIndex);

        /// <summary>
        /// Reverses the whole list and keeps Count - DisplayIndex items; with 9 innings and inning
        /// 3 that is 6 items, innings 9 down to 4.
        /// </summary>
        public IEnumerable<Inning> NextInningsReversed => Game.Innings.Reverse().Take(Game.Innings.Count - DisplayIndex);

        public IEnumerable<IAtBatEvent> Events => Halves.SelectMany(h => h.Events);

        /// <summary>
        /// Bottom half first, each half reversed, so the first item is the last event of the
        /// inning; LastEvent depends on this.
        /// </summary>
        public IEnumerable<IAtBatEvent> EventsReversed => HalvesReversed.SelectMany(h => h.EventsReversed);

        /// <summary>
        /// Null when neither half has events.
        /// </summary>
        public IAtBatEvent FirstEvent => Events.FirstOrDefault();

        public IAtBatEvent LastEvent => EventsReversed.FirstOrDefault();

        public IEnumerable<IPitchEvent> PitchEvents => Halves.SelectMany(h => h.PitchEvents);

        public IEnumerable<Pitch> Pitches => Halves.SelectMany(h => h.Pitches);

        public override string ToString()
        {
            return $"Inning {DisplayIndex}";
        }

        /// <summary>
        /// With update false this is a dry run that only collects messages. The runner mapping is
        /// still filled in, though, so a caller can pass one dictionary across innings and later
        /// events reuse earlier matches.
        /// </summary>
        public IEnumerable<string> SwapPlayersInEvents(bool update,
            ref Dictionary<Player, IGamePlayerShift> runnerMappings)
        {
            if (!Events.Any())
            {
                return Enumerable.Empty<string>();
            }

            // Lineup changes are skipped; any other event that is not a PitchEventBase produces a
            // "not a pitch event" message in SwapPlayers.
            var pitchEvents = Events.Where(e => e.AtBatEventType != AtBatEventType.LineupChange);
            var errors = new List<string>();
            foreach (var pitchEvent in pitchEvents)
            {
                var errorMessages = SwapPlayers(pitchEvent, update, ref runnerMappings);
                errors.AddRange(errorMessages);
            }

            return errors;
        }

        /// <summary>
        /// Each role is checked on its own: a failed match adds a message and leaves that role's
        /// old shift in place, and the remaining roles are still processed.
        /// </summary>
        private static IEnumerable<string> SwapPlayers(IAtBatEvent currentEvent, bool update,
            ref Dictionary<Player, IGamePlayerShift> runnerMappings)
        {
            var errors = new List<string>();

            if (!(currentEvent is PitchEventBase pitchEvent))
            {
                errors.Add(currentEvent.Abbreviation + " is not a pitch event.");
                return errors;
            }

            // The pitcher is whoever holds the Pitcher position in the defense lineup before this
            // event; the failure message names the shift currently on the event.
            IGamePlayerShift newPitcher =
                pitchEvent.DefenseLineupBefore.FirstOrDefault(gp => gp.Position == FieldPosition.Pitcher);
            if (newPitcher == null)
            {
                errors.Add(LogPlayerReplacementError(PlayerContext.Pitcher, pitchEvent.Abbreviation,
                    pitchEvent.PitcherShift.GamePlayer,
                    FieldPosition.Pitcher, pitchEvent.DefenseLineupBefore.GameTeam));
            }
            else if (update)
            {
                pitchEvent.PitcherShift = newPitcher;
            }


            IGamePlayerShift newCatcher =
                pitchEvent.DefenseLineupBefore.FirstOrDefault(gp => gp.Position == FieldPosition.Catcher);
            if (newCatcher == null)
            {
                errors.Add(LogPlayerReplacementError(PlayerContext.Catcher, pitchEvent.Abbreviation,
                    pitchEvent.CatcherShift.GamePlayer,
                    FieldPosition.Catcher, pitchEvent.DefenseLineupBefore.GameTeam));
            }
            else if (update)
            {
                pitchEvent.CatcherShift = newCatcher;
            }

            // The batter is matched by the bat order of the current batter shift, so whoever holds
            // that batting slot in the lineup before the event takes over.
            IGamePlayerShift newBatter =
                pitchEvent.OffenseLineupBefore.FirstOrDefault(gp => gp.BatOrder == pitchEvent.BatterShift.BatOrder);
            if (newBatter == null)
            {
                errors.Add(LogPlayerReplacementError(PlayerContext.Batter, pitchEvent.Abbreviation,
                    pitchEvent.BatterShift.GamePlayer, pitchEvent.BatterShift.Position,
                    pitchEvent.OffenseLineupBefore.GameTeam));
            }
            else if (update)
            {
                pitchEvent.BatterShift = newBatter;
            }

            // Bases 1 to 3 are handled for both the start and end runner collections, always
            // against the offense lineup before the event.
            errors.AddRange(SwapBaseRunner(pitchEvent, 1, pitchEvent.StartRunnersOnBase,
                pitchEvent.OffenseLineupBefore, PlayerContext.StartRunnerOnBase, update));
            errors.AddRange(SwapBaseRunner(pitchEvent, 2, pitchEvent.StartRunnersOnBase,
                pitchEvent.OffenseLineupBefore, PlayerContext.StartRunnerOnBase, update));
            errors.AddRange(SwapBaseRunner(pitchEvent, 3, pitchEvent.StartRunnersOnBase,
                pitchEvent.OffenseLineupBefore, PlayerContext.StartRunnerOnBase, update));
            errors.AddRange(SwapBaseRunner(pitchEvent, 1, pitchEvent.EndRunnersOnBase, pitchEvent.OffenseLineupBefore,
                PlayerContext.EndRunnerOnBase, update));
            errors.AddRange(SwapBaseRunner(pitchEvent, 2, pitchEvent.EndRunnersOnBase, pitchEvent.OffenseLineupBefore,
                PlayerContext.EndRunnerOnBase, update));
            errors.AddRange(SwapBaseRunner(pitchEvent, 3, pitchEvent.EndRunnersOnBase, pitchEvent.OffenseLineupBefore,
                PlayerContext.EndRunnerOnBase, update));
            // The shared mapping keyed by Player is tried first. On a miss the runner is matched
            // by bat order, and the match is stored so later events give the same runner the same
            // replacement.
            foreach (var run in pitchEvent.BaseRunnings)
            {
                runnerMappings.TryGetValue(run.PlayerShift.Player, out var newPlayerShift);
                if (newPlayerShift == null)
                {
                    newPlayerShift =
                        pitchEvent.OffenseLineupBefore?.FirstOrDefault(r => r.BatOrder == run.PlayerShift.BatOrder);
                    if (newPlayerShift != null)
                    {
                        runnerMappings.Add(run.PlayerShift.Player, newPlayerShift);
                    }
                }

                if (newPlayerShift == null)
                {
                    errors.Add(LogPlayerReplacementError(PlayerContext.BaseRunner, pitchEvent.Abbreviation,
                        run.PlayerShift.GamePlayer,
                        run.PlayerShift.Position, currentEvent.OffenseLineupBefore.GameTeam));
                }
                else if (update)
                {
                    run.PlayerShift = newPlayerShift;
                }
            }

            // The tags are copied to an array first, so the loop reads a fixed snapshot while the
            // replacement dictionary is built.
            var pitchShiftInfo = pitchEvent.AdvancedRunnerTags.ToArray();
            var runnersUpdateTags = new Dictionary<IGamePlayerShiftInfo, IAdvancedRunnerTags>();
            foreach (var runnerTag in pitchShiftInfo)
            {
                runnerMappings.TryGetValue(runnerTag.Key.Player, out var newRunner);
                if (newRunner == null)
                {
                    // The bat order comes from the runner's shift after this event, not from the
                    // tag key itself.
                    newRunner =
                        pitchEvent.OffenseLineupBefore?.FirstOrDefault(r =>
                            r.BatOrder == runnerTag.Key.GetShiftAfter(pitchEvent).BatOrder);
                    if (newRunner == null)
                    {
                        errors.Add(LogPlayerReplacementError(PlayerContext.BaseRunner, pitchEvent.Abbreviation,
                            runnerTag.Key, runnerTag.Key.GetShiftAfter(pitchEvent).Position,
                            currentEvent.OffenseLineupBefore.GameTeam));
                    }
                    else
                    {
                        runnerMappings.Add(runnerTag.Key.Player, newRunner);
                    }
                }

                // Runners that cannot be resolved are left out, so Set receives only the runners
                // that matched, each keyed by its new shift.
                if (newRunner != null)
                {
                    runnersUpdateTags.Add(newRunner, runnerTag.Value);
                }
            }

            // Unlike the other roles, runner tags are written back in one batch after all of them
            // are resolved.
            if (update)
            {
                pitchEvent.AdvancedRunnerTags.Set(runnersUpdateTags);
            }

            foreach (var fielderAction in pitchEvent.FielderActions)
            {
                // Fielders are matched by the fielding position of their current shift within the
                // defense lineup before the event.
                IGamePlayerShift newFielder =
                    pitchEvent.DefenseLineupBefore?.FirstOrDefault(r => r.Position == fielderAction.FielderShift.Position);
                if (newFielder == null)
                {
                    errors.Add(LogPlayerReplacementError(PlayerContext.Fielder, pitchEvent.Abbreviation,
                        fielderAction.FielderShift.GamePlayer, fielderAction.FielderShift.Position,
                        currentEvent.DefenseLineupBefore.GameTeam));
                }
                else if (update)
                {
                    fielderAction.FielderShift = newFielder;
                }
            }

            return errors;
        }

        /// <summary>
        /// Chooses the role label and the matching rule named in swap failure messages.
        /// </summary>
        private enum PlayerContext
        {
            Pitcher,
            Batter,
            Catcher,
            StartRunnerOnBase,
            EndRunnerOnBase,
            BaseRunner,
            Fielder
        }

        /// <summary>
        /// The baseIndex argument is 1 to 3. An empty base yields no message. Unlike the
        /// base-running loop, this does not consult the runner mapping, and a null lineup counts as
        /// a failed match.
        /// </summary>
        private static IEnumerable<string> SwapBaseRunner(IAtBatEvent pitchEvent, int baseIndex,
            RunnersOnBasesCollection runnersOnBase, IEnumerable<IGamePlayerShift> newPlayerShifts,
            PlayerContext playerContext, bool update)
        {
            var baseRunner = runnersOnBase[baseIndex];
            if (baseRunner == null)
            {
                return Enumerable.Empty<string>();
            }

            var newPlayerShift = newPlayerShifts?.FirstOrDefault(r => r.BatOrder == baseRunner.BatOrder);
            if (newPlayerShift == null)
            {
                return new[]
                {
                    LogPlayerReplacementError(playerContext, pitchEvent.Abbreviation, baseRunner.GamePlayer,
                        baseRunner.Position,
                        pitchEvent.OffenseLineupBefore.GameTeam)
                };
            }

            if (update)
            {
                runnersOnBase[baseIndex] = newPlayerShift;
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Returns the message and does not throw, except for an unknown context. Position is the
        /// matching rule for pitcher, catcher and fielder, and bat order is the rule for every
        /// runner context and the batter.
        /// </summary>
        private static string LogPlayerReplacementError(PlayerContext playerContext, string eventAbbreviation,
            GamePlayer oldPlayer,
            FieldPosition position, GameTeam newTeam)
        {
            string playerType;
            string matchBy;
            switch (playerContext)
            {
                case PlayerContext.Pitcher:
                    playerType = nameof(PlayerContext.Pitcher);
                    matchBy = "position";
                    break;
                case PlayerContext.Batter:
                    playerType = nameof(PlayerContext.Batter);
                    matchBy = "bat order";
                    break;
                case PlayerContext.Catcher:
                    playerType = nameof(PlayerContext.Catcher);
                    matchBy = "position";
                    break;
                case PlayerContext.StartRunnerOnBase:
                    playerType = "Start Base Runner";
                    matchBy = "bat order";
                    break;
                case PlayerContext.EndRunnerOnBase:
                    playerType = "End Base Runner";
                    matchBy = "bat order";
                    break;
                case PlayerContext.BaseRunner:
                    playerType = "Base Runner";
                    matchBy = "bat order";
                    break;
                case PlayerContext.Fielder:
                    playerType = nameof(PlayerContext.Fielder);
                    matchBy = "position";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(playerContext), playerContext, null);
            }

            // The message has the form "abbreviation - role: Cannot swap old player (position
            // abbreviation, old team); match by rule within new team failed."
            return
                $"{eventAbbreviation} - {playerType}: Cannot swap {oldPlayer} ({position.GetAbbreviation()}, {oldPlayer.GameTeam}); match by {matchBy} within {newTeam} failed.";
        }

        /// <summary>
        /// Explicit interface implementation so read-only callers see the game through
        /// IReadOnlyGame.
        /// </summary>
        IReadOnlyGame IReadOnlyInning.Game => Game;

        public int CompareTo(Inning other)
        {
            // A null argument is rejected before the comparison.
            System.ModelContract.RequiresArgumentNotNull(other != null, nameof(other));

            return DisplayIndex.CompareTo(other.DisplayIndex);
        }

        public int CompareTo(IReadOnlyInning other)
        {
            System.ModelContract.RequiresArgumentNotNull(other != null, nameof(other));

            return DisplayIndex.CompareTo(other.DisplayIndex);
        }

        /// <summary>
        /// The pitch event number is passed by ref through Top then Bottom, so numbering continues
        /// across halves and innings. The pitch-count dictionary is likewise shared, which means
        /// callers must visit innings in order.
        /// </summary>
        internal IEnumerable<string> ValidateIntegrity(ref int pitchEventNumberInGame,
            Dictionary<GamePlayer, int> pitchCountByPitcher)
        {
            var messages = new List<string>();
            // An index below 1 is reported and the game lookup is skipped, since no valid slot
            // exists for it.
            if (DisplayIndex < 1)
            {
                messages.Add($"{this}  {nameof(DisplayIndex)} is {DisplayIndex}.");
            }
            else if (!ReferenceEquals(this, Game[DisplayIndex]))
            {
                messages.Add($"{this} {nameof(DisplayIndex)} = {DisplayIndex} but {Game}[{DisplayIndex}] = {Game[DisplayIndex]}.");
            }

            foreach (var inningHalf in Halves)
            {
                messages.AddRange(inningHalf.ValidateIntegrity(ref pitchEventNumberInGame, pitchCountByPitcher));
            }

            return messages;
        }

    }
}
