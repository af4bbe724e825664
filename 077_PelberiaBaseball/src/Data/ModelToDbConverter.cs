/*
 * Translates the baseball domain model into the LanvaLix documents that get stored: players,
 * umpires, teams, games, practice sessions, sharing records and play-by-play enums. Most enum
 * switches fall back to an Unknown-style member, and flag enums are unpacked into arrays in a
 * fixed check order. Document builders copy the Id/Iid pair and call the smaller helpers here or
 * in ModelToDbRefConverter for nested references. Larger builders embed smaller ones: a game
 * player embeds a full player document, and a practice session player embeds a whole converted
 * practice session. The only shared state is SetOwner, which CreateOwnerRef reads for every owner
 * reference it builds and which also decides how CreateGame fills Ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Humanizer;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using LanvaLix;
using LanvaLix.Annotation;
using BaseballTouchAttribute = LanvaLix.Baseball.TouchAttribute;
using ModelTouchAttribute = Pelberia.Baseball.Model.Games.TouchAttributes;

namespace Pelberia.Baseball.Data
{
    /// <summary>
    /// Static, with no state besides SetOwner, so conversions need no instance. Each builder call
    /// creates its document objects fresh, and callers may use them freely.
    /// </summary>
    public static class ModelToDbConverter
    {
        /// <summary>
        /// Gets or sets a value indicating whether to set Owner property of outgoing objects.
        /// </summary>
        public static bool SetOwner { get; set; } = true;

        /// <summary>
        /// Public entry for plain references. It delegates to the generic builder below, so it
        /// returns null, not an empty reference, when the id is EntityId.Empty.
        /// </summary>
        public static DocumentRef CreateDocumentRef(EntityId entityId)
        {
            return CreateDocumentRef<DocumentRef>(entityId);
        }

        /// <summary>
        /// Generic so that subclasses such as OwnerRef get the same Id/Iid copying without code of
        /// their own. Callers must handle null: an EntityId equal to EntityId.Empty yields no
        /// object at all, which leaves the referring property unset in the stored document.
        /// </summary>
        private static TDocumentRef CreateDocumentRef<TDocumentRef>(EntityId entityId)
            where TDocumentRef : DocumentRef, new()
        {
            if (entityId == EntityId.Empty)
            {
                return null;
            }

            var result = new TDocumentRef();
            result.Id = entityId.Id;
            result.Iid = entityId.Iid;
            return result;
        }

        /// <summary>
        /// Maps handedness for both Throws and Bats in CreatePlayer. SwitchHitter becomes Switch,
        /// and any other Hand value becomes Unknown rather than throwing.
        /// </summary>
        internal static LanvaLix.Sport.LeftRight Convert(Hand hand)
        {
            switch (hand)
            {
                case Hand.RightHanded: return LanvaLix.Sport.LeftRight.Right;
                case Hand.LeftHanded: return LanvaLix.Sport.LeftRight.Left;
                case Hand.SwitchHitter: return LanvaLix.Sport.LeftRight.Switch;
                default: return LanvaLix.Sport.LeftRight.Unknown;
            }
        }

        /// <summary>
        /// Builds the lightweight position reference used for default, game and roster positions.
        /// Two cases give null: FieldPosition.Unknown, and any position missing from
        /// DbConstants.FieldPositions.Mapping, which supplies the stored Id. Iid is the position's
        /// db value, Name is the enum name split into words by Humanizer in title case, and Abbr
        /// comes from GetAbbreviation.
        /// </summary>
        public static MonikerRef CreatePositionRef(FieldPosition position)
        {
            if (position == FieldPosition.Unknown) return null;

            if (!DbConstants.FieldPositions.Mapping.TryGetValue(position, out var id)) return null;
            return new MonikerRef
            {
                Id = id,
                Iid = (uint)position.ToDbValue(),
                Name = position.ToString().Humanize(LetterCasing.Title),
                Abbr = position.GetAbbreviation()
            };
        }

        /// <summary>
        /// Owner references are written only while SetOwner is true and the owner is not empty;
        /// otherwise the result is null. The user id becomes the reference's own Id/Iid through the
        /// generic document-ref builder. The team is attached as a nested reference, which is
        /// itself null when the team id is EntityId.Empty.
        /// </summary>
        public static OwnerRef CreateOwnerRef(OwnerInfo owner)
        {
            if (!SetOwner || owner.IsEmpty)
            {
                return null;
            }

            var result = CreateDocumentRef<OwnerRef>(owner.User);
            result.Team = CreateDocumentRef(owner.Team);
            return result;
        }

        /// <summary>
        /// Same shape as CreateOwnerRef, but it does not read SetOwner. An owner that is not empty
        /// is therefore written even while owner output is switched off for the other documents.
        /// </summary>
        internal static OwnerRef CreateVideoOwnerRef(OwnerInfo owner)
        {
            if (owner.IsEmpty)
            {
                return null;
            }

            var result = CreateDocumentRef<OwnerRef>(owner.User);
            result.Team = CreateDocumentRef(owner.Team);
            return result;
        }

        /// <summary>
        /// Unpacks the timeout bits of an interruption reason into an array. The team bit maps to
        /// BattingTeam and the pitcher bit to FieldingTeam. Mound-visit bits in the same value are
        /// ignored here and handled by CreateMoundVisits. Output follows the check order, so
        /// TeamTimeout|UmpireTimeout gives [BattingTeam, Umpires]. A value with none of the three
        /// bits gives an empty array, not null.
        /// </summary>
        internal static LanvaLix.Baseball.InterruptionOfPlayTimeout[] CreateTimeouts(
            InterruptionOfPlayReason value)
        {
            var result = new List<LanvaLix.Baseball.InterruptionOfPlayTimeout>();

            if ((value & InterruptionOfPlayReason.TeamTimeout) != 0)
            {
                result.Add(LanvaLix.Baseball.InterruptionOfPlayTimeout.BattingTeam);
            }

            if ((value & InterruptionOfPlayReason.PitcherTimeout) != 0)
            {
                result.Add(LanvaLix.Baseball.InterruptionOfPlayTimeout.FieldingTeam);
            }

            if ((value & InterruptionOfPlayReason.UmpireTimeout) != 0)
            {
                result.Add(LanvaLix.Baseball.InterruptionOfPlayTimeout.Umpires);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Mound-visit counterpart of CreateTimeouts, reading the same flags value. Four bits are
        /// checked in the order team, pitcher, trainer, catcher, so
        /// PitcherMoundVisit|CatcherMoundVisit yields [FieldingTeam, Catcher]. Timeout bits are
        /// ignored, and a value with no matching bit gives an empty array.
        /// </summary>
        internal static LanvaLix.Baseball.InterruptionOfPlayMoundVisit[] CreateMoundVisits(
            InterruptionOfPlayReason value)
        {
            var result = new List<LanvaLix.Baseball.InterruptionOfPlayMoundVisit>();

            if ((value & InterruptionOfPlayReason.TeamMoundVisit) != 0)
            {
                result.Add(LanvaLix.Baseball.InterruptionOfPlayMoundVisit.BattingTeam);
            }

            if ((value & InterruptionOfPlayReason.PitcherMoundVisit) != 0)
            {
                result.Add(LanvaLix.Baseball.InterruptionOfPlayMoundVisit.FieldingTeam);
            }

            if ((value & InterruptionOfPlayReason.TrainerMoundVisit) != 0)
            {
                result.Add(LanvaLix.Baseball.InterruptionOfPlayMoundVisit.Trainers);
            }

            if ((value & InterruptionOfPlayReason.CatcherMoundVisit) != 0)
            {
                result.Add(LanvaLix.Baseball.InterruptionOfPlayMoundVisit.Catcher);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Chooses the stored run type for one base-running event. Most cases depend only on
        /// Result. The pickoff, advance, overthrow, wild-pitch and passed-ball cases also switch on
        /// ToBase, where 0 selects the Home member. The runner-advance-on-overthrow case switches
        /// on FromBase instead. A base value with no matching case breaks out of the switch and
        /// ends at RunType.Unknown, as does any Result not listed.
        /// </summary>
        internal static LanvaLix.Baseball.RunType GetRunType(BaseRunning value)
        {
            switch (value.Result)
            {
                case BaseRunningType.StolenBase2B:
                    return LanvaLix.Baseball.RunType.StealSecondBase;
                case BaseRunningType.BalkAdvance:
                    return LanvaLix.Baseball.RunType.Balk;
                case BaseRunningType.RunnerOutOfLane:
                    return LanvaLix.Baseball.RunType.RunnerOutOfLane;
                // Pickoff caught stealing has no first-base member. ToBase 1, or any value other
                // than 0, 2 or 3, falls through to Unknown.
                case BaseRunningType.PickoffCS:
                    switch (value.ToBase)
                    {
                        case 0:
                            return LanvaLix.Baseball.RunType.PickoffCaughtStealingHome;
                        case 2:
                            return LanvaLix.Baseball.RunType.PickoffCaughtStealingSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.PickoffCaughtStealingThird;
                    }

                    break;
                case BaseRunningType.CS:
                    return LanvaLix.Baseball.RunType.CaughtStealing;
                // Pickoff errors are the only pickoff kind with a first-base member, so ToBase 1
                // is matched here but not in the other pickoff cases.
                case BaseRunningType.PickoffError:
                    switch (value.ToBase)
                    {
                        case 0:
                            return LanvaLix.Baseball.RunType.PickoffErrorHome;
                        case 1:
                            return LanvaLix.Baseball.RunType.PickoffErrorFirst;
                        case 2:
                            return LanvaLix.Baseball.RunType.PickoffErrorSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.PickoffErrorThird;
                    }

                    break;
                case BaseRunningType.StolenBase:
                    return LanvaLix.Baseball.RunType.StolenBase;
                case BaseRunningType.WildPitchOutAdv:
                    return LanvaLix.Baseball.RunType.WildPitch;
                case BaseRunningType.Wild:
                    return LanvaLix.Baseball.RunType.WildThrow;
                case BaseRunningType.Defensive:
                    return LanvaLix.Baseball.RunType.DefensiveIndifference;
                // Plain advances cover first through third only. ToBase 0 is not matched, so an
                // Advance with ToBase 0 returns RunType.Unknown.
                case BaseRunningType.Advance:
                    switch (value.ToBase)
                    {
                        case 1:
                            return LanvaLix.Baseball.RunType.AdvanceFirst;
                        case 2:
                            return LanvaLix.Baseball.RunType.AdvanceSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.AdvanceThird;
                    }

                    break;
                case BaseRunningType.PickoffRundown:
                    switch (value.ToBase)
                    {
                        case 0:
                            return LanvaLix.Baseball.RunType.PickoffRundownHome;
                        case 2:
                            return LanvaLix.Baseball.RunType.PickoffRundownSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.PickoffRundownThird;
                    }

                    break;
                // Keyed on FromBase, unlike the neighbouring cases. A runner leaving second maps
                // to the Second member whatever base they reach.
                case BaseRunningType.RunnerAdvanceOverThrow:
                    switch (value.FromBase)
                    {
                        case 1:
                            return LanvaLix.Baseball.RunType.ErrorOverthrottleFirst;
                        case 2:
                            return LanvaLix.Baseball.RunType.ErrorOverthrottleSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.ErrorOverthrottleThird;
                    }

                    break;
                case BaseRunningType.OverthrowAdvance:
                    switch (value.ToBase)
                    {
                        case 0:
                            return LanvaLix.Baseball.RunType.ErrorOvertroughHome;
                        case 2:
                            return LanvaLix.Baseball.RunType.ErrorOvertroughSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.ErrorOvertroughThird;
                    }

                    break;
                case BaseRunningType.Balk:
                    return LanvaLix.Baseball.RunType.BalkAdvance;
                case BaseRunningType.Indifference:
                    return LanvaLix.Baseball.RunType.DefensiveIndifferenceOut;
                case BaseRunningType.WPAdvance:
                    switch (value.ToBase)
                    {
                        case 0:
                            return LanvaLix.Baseball.RunType.AdvanceWildPitchHome;
                        case 2:
                            return LanvaLix.Baseball.RunType.AdvanceWildPitchSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.AdvanceWildPitchThird;
                    }

                    break;
                case BaseRunningType.PassedBall:
                    switch (value.ToBase)
                    {
                        case 0:
                            return LanvaLix.Baseball.RunType.PassedBallHome;
                        case 2:
                            return LanvaLix.Baseball.RunType.PassedBallSecond;
                        case 3:
                            return LanvaLix.Baseball.RunType.PassedBallThird;
                    }

                    break;
                case BaseRunningType.OffensiveIndiff:
                    return LanvaLix.Baseball.RunType.OffensiveIndifferenceOut;
                case BaseRunningType.AutomaticDP:
                    return LanvaLix.Baseball.RunType.AutomaticDoublePlay;
                // PrimaryResult and LinkedResult take the run type of the at-bat's result through
                // the AtBatResult overload. This happens only when that result passes IsAdvance or
                // IsOut respectively; otherwise the event is Unknown. Both cases read
                // value.PitchEvent.AtBat, so the event must be attached to a pitch event that has
                // an at-bat.
                case BaseRunningType.PrimaryResult:
                    if (value.PitchEvent.AtBat.Result.IsAdvance())
                    {
                        return GetRunType(value.PitchEvent.AtBat.Result);
                    }
                    else
                    {
                        break;
                    }

                case BaseRunningType.LinkedResult:
                    if (value.PitchEvent.AtBat.Result.IsOut())
                    {
                        return GetRunType(value.PitchEvent.AtBat.Result);
                    }
                    else
                    {
                        break;
                    }

                case BaseRunningType.AdvanceBeforeOut:
                    return LanvaLix.Baseball.RunType.AdvanceBeforeOut;
                case BaseRunningType.TagUp:
                    return LanvaLix.Baseball.RunType.TagUp;
                case BaseRunningType.OutAdvanceDoublePlay:
                    return LanvaLix.Baseball.RunType.AdvanceDoublePlay;
                case BaseRunningType.FlyballTagUp:
                    return LanvaLix.Baseball.RunType.FlyballTagUpHome;
                case BaseRunningType.DefensiveSubstitution:
                    return LanvaLix.Baseball.RunType.DefensiveSubstitution;
                case BaseRunningType.DefensiveSwitch:
                    return LanvaLix.Baseball.RunType.DefensiveSwitch;
                case BaseRunningType.HomeRun:
                    return LanvaLix.Baseball.RunType.HomeRun;
                case BaseRunningType.TriplePlay:
                    return LanvaLix.Baseball.RunType.TriplePlay;
            }

            // Reached by every break above and by any Result that has no case.
            return LanvaLix.Baseball.RunType.Unknown;
        }

        /// <summary>
        /// One-to-one mapping of at-bat outcomes, also used by the base-running overload for its
        /// PrimaryResult and LinkedResult cases. Both inside-the-park variants collapse to
        /// InsideTheParkHomeRun here, while GetHomeRunKind keeps them apart. Any result not listed
        /// maps to Unknown.
        /// </summary>
        internal static LanvaLix.Baseball.RunType GetRunType(AtBatResult result)
        {
            switch (result)
            {
                case AtBatResult.CatcherInterference:
                    return LanvaLix.Baseball.RunType.CatcherInterference;
                case AtBatResult.Strikeout:
                    return LanvaLix.Baseball.RunType.Strikeout;
                case AtBatResult.BatterInterference:
                    return LanvaLix.Baseball.RunType.BatterInterference;
                case AtBatResult.InsideTheParkHomeRun:
                case AtBatResult.InsideTheParkHomeRunWithError:
                    return LanvaLix.Baseball.RunType.InsideTheParkHomeRun;
                case AtBatResult.HomeRun:
                    return LanvaLix.Baseball.RunType.HomeRun;
                case AtBatResult.Single:
                    return LanvaLix.Baseball.RunType.Single;
                case AtBatResult.BatterOutOfLane:
                    return LanvaLix.Baseball.RunType.BatterOutOfLane;
                case AtBatResult.Walk:
                    return LanvaLix.Baseball.RunType.Walk;
                case AtBatResult.StrikeoutLooking:
                    return LanvaLix.Baseball.RunType.StrikeoutLooking;
                case AtBatResult.FanInterference:
                    return LanvaLix.Baseball.RunType.FanInterference;
                case AtBatResult.PopOut:
                    return LanvaLix.Baseball.RunType.Popout;
                case AtBatResult.GroundOut:
                    return LanvaLix.Baseball.RunType.Groundout;
                case AtBatResult.FielderChoice:
                    return LanvaLix.Baseball.RunType.FielderChoice;
                case AtBatResult.SacrificeFly:
                    return LanvaLix.Baseball.RunType.SacrificeFly;
                case AtBatResult.LineOut:
                    return LanvaLix.Baseball.RunType.Lineout;
                case AtBatResult.Double:
                    return LanvaLix.Baseball.RunType.Double;
                case AtBatResult.Triple:
                    return LanvaLix.Baseball.RunType.Triple;
                case AtBatResult.DoubleWithError:
                    return LanvaLix.Baseball.RunType.DoubleWithError;
                case AtBatResult.SingleWithError:
                    return LanvaLix.Baseball.RunType.SingleWithError;
                case AtBatResult.LineDriveError:
                    return LanvaLix.Baseball.RunType.LineDriveError;
                case AtBatResult.TripleWithError:
                    return LanvaLix.Baseball.RunType.TripleWithError;
                case AtBatResult.GroundBallError:
                    return LanvaLix.Baseball.RunType.GroundBallError;
                case AtBatResult.FlyOut:
                    return LanvaLix.Baseball.RunType.Flyout;
                case AtBatResult.PopUpError:
                    return LanvaLix.Baseball.RunType.PopUpError;
                case AtBatResult.SacrificeFlyError:
                    return LanvaLix.Baseball.RunType.SacrificeFlyError;
                case AtBatResult.GroundIntoDoublePlay:
                    return LanvaLix.Baseball.RunType.GroundIntoDoublePlay;
                case AtBatResult.LineIntoDoublePlay:
                    return LanvaLix.Baseball.RunType.LineIntoDoublePlay;
                case AtBatResult.FlyIntoDoublePlay:
                    return LanvaLix.Baseball.RunType.FlyIntoDoublePlay;
                case AtBatResult.GroundIntoTriplePlay:
                    return LanvaLix.Baseball.RunType.GroundIntoTriplePlay;
                case AtBatResult.FlyBallError:
                    return LanvaLix.Baseball.RunType.FlyBallError;
                case AtBatResult.SacrificeBunt:
                    return LanvaLix.Baseball.RunType.SacrificeBunt;
                case AtBatResult.HitByPitch:
                    return LanvaLix.Baseball.RunType.HitByPitch;
                case AtBatResult.AutomaticIntentionalWalk:
                    return LanvaLix.Baseball.RunType.AutomaticIntentionalWalk;
                case AtBatResult.IntentionalWalk:
                    return LanvaLix.Baseball.RunType.IntentionalWalk;
                case AtBatResult.DroppedThirdStrike:
                    return LanvaLix.Baseball.RunType.DroppedThirdStrike;
                case AtBatResult.DroppedThirdStrikeOut:
                    return LanvaLix.Baseball.RunType.DroppedThirdStrikeOut;
                default:
                    return LanvaLix.Baseball.RunType.Unknown;
            }
        }

        /// <summary>
        /// Classifies a base-running event into a broad kind. The checks run in a fixed order and
        /// the first match wins: scoring, stolen base, pickoff (caught stealing or rundown),
        /// pickoff error, advance, out, then Unknown. Because scoring comes first, a stolen base
        /// that scores is stored as ScoringPlay. Reordering the checks would change the kind stored
        /// for events that pass more than one test.
        /// </summary>
        internal static LanvaLix.Baseball.RunKind GetRunKind(BaseRunning running)
        {
            if (running.IsScore)
            {
                return LanvaLix.Baseball.RunKind.ScoringPlay;
            }
            else if (running.Result.IsStolenBase())
            {
                return LanvaLix.Baseball.RunKind.StolenBase;
            }
            else if (running.Result == BaseRunningType.PickoffCS
                     || running.Result == BaseRunningType.PickoffRundown)
            {
                return LanvaLix.Baseball.RunKind.Pickoff;
            }
            else if (running.Result == BaseRunningType.PickoffError)
            {
                return LanvaLix.Baseball.RunKind.PickoffError;
            }
            else if (running.Result.IsAdvance())
            {
                return LanvaLix.Baseball.RunKind.Advance;
            }
            else if (running.Result.IsOut())
            {
                return LanvaLix.Baseball.RunKind.Out;
            }
            else
            {
                return LanvaLix.Baseball.RunKind.Unknown;
            }
        }

        /// <summary>
        /// Swinging, Looking and Attempted keep their names; any other modifier becomes Unknown.
        /// </summary>
        public static LanvaLix.Baseball.Consolidated.Source.PitchResultModifier CreatePitchResultModifier(
            PitchResultModifier modifier)
        {
            switch (modifier)
            {
                case PitchResultModifier.Swinging:
                    return LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.Swinging;
                case PitchResultModifier.Looking:
                    return LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.Looking;
                case PitchResultModifier.Attempted:
                    return LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.Attempted;
                default:
                    return LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.Unknown;
            }
        }

        /// <summary>
        /// Only three base-running results carry a modifier: BalkAdvance, StolenBase2B and CS.
        /// Every other result returns Unknown.
        /// </summary>
        internal static LanvaLix.Baseball.RunModifier GetRunModifier(BaseRunningType result)
        {
            switch (result)
            {
                case BaseRunningType.BalkAdvance:
                    return LanvaLix.Baseball.RunModifier.Balk;
                case BaseRunningType.StolenBase2B:
                    return LanvaLix.Baseball.RunModifier.StolenBase;
                case BaseRunningType.CS:
                    return LanvaLix.Baseball.RunModifier.CaughtStealing;
                default:
                    return LanvaLix.Baseball.RunModifier.Unknown;
            }
        }

        /// <summary>
        /// Unlike the array-returning flag converters, this is a lazy iterator. Nothing runs until
        /// the caller enumerates, and each enumeration runs the checks again. Wild maps to Catcher,
        /// and the other flags keep their names. Yield order is Catcher, Pitcher, First, Second,
        /// Third, so Third|Wild gives Catcher then Third. A value with no bits yields an empty
        /// sequence.
        /// </summary>
        internal static IEnumerable<LanvaLix.Baseball.FieldingError> CreateFieldingErrors(FieldingErrors value)
        {
            if ((value & FieldingErrors.Wild) != 0)
            {
                yield return LanvaLix.Baseball.FieldingError.Catcher;
            }

            if ((value & FieldingErrors.Pitcher) != 0)
            {
                yield return LanvaLix.Baseball.FieldingError.Pitcher;
            }

            if ((value & FieldingErrors.First) != 0)
            {
                yield return LanvaLix.Baseball.FieldingError.First;
            }

            if ((value & FieldingErrors.Second) != 0)
            {
                yield return LanvaLix.Baseball.FieldingError.Second;
            }

            if ((value & FieldingErrors.Third) != 0)
            {
                yield return LanvaLix.Baseball.FieldingError.Third;
            }
        }

        /// <summary>
        /// Unpacks touch flags into touch attributes in check order. Some flags add more than one
        /// entry, so the array can be longer than the number of set bits. Hand|Foot gives [Hand,
        /// Foot], and a value with no matching bit gives an empty array.
        /// </summary>
        internal static BaseballTouchAttribute[] CreateTouchAttributes(ModelTouchAttribute value)
        {
            var result = new List<BaseballTouchAttribute>();

            if ((value & ModelTouchAttribute.Hand) != 0)
            {
                result.Add(BaseballTouchAttribute.Hand);
            }

            if ((value & ModelTouchAttribute.Foot) != 0)
            {
                result.Add(BaseballTouchAttribute.Foot);
            }

            if ((value & ModelTouchAttribute.BothFeet) != 0)
            {
                result.Add(BaseballTouchAttribute.Foot);
                result.Add(BaseballTouchAttribute.Foot);
            }

            if ((value & ModelTouchAttribute.SecondsBase) != 0)
            {
                result.Add(BaseballTouchAttribute.Foot);
                result.Add(BaseballTouchAttribute.Foot);
                result.Add(BaseballTouchAttribute.Foot);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Fielding-direction flags become an array in the order Left, Normal, Right, Short,
        /// Backhand, so Backhand|Left becomes [Left, Backhand]. A value with no matching bit gives
        /// an empty array.
        /// </summary>
        internal static LanvaLix.Baseball.FieldingDirection[] CreateFieldingDirections(FieldingDirections value)
        {
            var result = new List<LanvaLix.Baseball.FieldingDirection>();

            if ((value & FieldingDirections.Left) != 0)
            {
                result.Add(LanvaLix.Baseball.FieldingDirection.Left);
            }

            if ((value & FieldingDirections.Normal) != 0)
            {
                result.Add(LanvaLix.Baseball.FieldingDirection.Normal);
            }

            if ((value & FieldingDirections.Right) != 0)
            {
                result.Add(LanvaLix.Baseball.FieldingDirection.Right);
            }

            if ((value & FieldingDirections.Short) != 0)
            {
                result.Add(LanvaLix.Baseball.FieldingDirection.Short);
            }

            if ((value & FieldingDirections.Backhand) != 0)
            {
                result.Add(LanvaLix.Baseball.FieldingDirection.Backhand);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Sixteen throw-type flags are checked one by one, and each matching flag adds its
        /// same-named member. The result order follows the checks below, not the order the caller
        /// set the bits, so Overhand|Bare gives [Bare, Overhand]. A value with no matching flag
        /// gives an empty array.
        /// </summary>
        internal static LanvaLix.Baseball.ThrowType[] CreateThrowTypes(ThrowType value)
        {
            var result = new List<LanvaLix.Baseball.ThrowType>();

            if ((value & ThrowType.Bare) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Bare);
            }

            if ((value & ThrowType.Gloved) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Gloved);
            }

            if ((value & ThrowType.Jumped) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Jumped);
            }

            if ((value & ThrowType.RolePlayed) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.RolePlayed);
            }

            if ((value & ThrowType.Reverse) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Reverse);
            }

            if ((value & ThrowType.Pop) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Pop);
            }

            if ((value & ThrowType.OrthodoxForehand) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.OrthodoxForehand);
            }

            if ((value & ThrowType.Sidearm) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Sidearm);
            }

            if ((value & ThrowType.Bounce) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Bounce);
            }

            if ((value & ThrowType.Jump) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Jump);
            }

            if ((value & ThrowType.Prone) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Prone);
            }

            if ((value & ThrowType.Backhand) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Backhand);
            }

            if ((value & ThrowType.Underhand) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Underhand);
            }

            if ((value & ThrowType.NoThrow) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.NoThrow);
            }

            if ((value & ThrowType.OrthodoxBackhand) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.OrthodoxBackhand);
            }

            if ((value & ThrowType.Overhand) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowType.Overhand);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Accuracy flags become an array, with Perfect as an exclusive result. If its bit is set,
        /// the method returns [Perfect] at once and ignores every other bit, so Perfect|High yields
        /// [Perfect]. Without Perfect, the remaining bits are added in the order Accurate, High,
        /// Outside, Inside, Low, Offline.
        /// </summary>
        internal static LanvaLix.Baseball.ThrowAccuracy[] CreateThrowAccuracies(ThrowAccuracy value)
        {
            var result = new List<LanvaLix.Baseball.ThrowAccuracy>();
            if ((value & ThrowAccuracy.Perfect) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowAccuracy.Perfect);
                return result.ToArray();
            }

            if ((value & ThrowAccuracy.Accurate) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowAccuracy.Accurate);
            }

            if ((value & ThrowAccuracy.High) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowAccuracy.High);
            }

            if ((value & ThrowAccuracy.Outside) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowAccuracy.Outside);
            }

            if ((value & ThrowAccuracy.Inside) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowAccuracy.Inside);
            }

            if ((value & ThrowAccuracy.Low) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowAccuracy.Low);
            }

            if ((value & ThrowAccuracy.Offline) != 0)
            {
                result.Add(LanvaLix.Baseball.ThrowAccuracy.Offline);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Receive-type flags are added in the check order Diving, Leaping, Sliding, Standing,
        /// OnKnees, Spinning. A value with no set bit gives an empty array.
        /// </summary>
        internal static LanvaLix.Baseball.ReceiveType[] CreateReceiveTypes(ReceiveType value)
        {
            var result = new List<LanvaLix.Baseball.ReceiveType>();

            if ((value & ReceiveType.Diving) != 0)
            {
                result.Add(LanvaLix.Baseball.ReceiveType.Diving);
            }

            if ((value & ReceiveType.Leaping) != 0)
            {
                result.Add(LanvaLix.Baseball.ReceiveType.Leaping);
            }

            if ((value & ReceiveType.Sliding) != 0)
            {
                result.Add(LanvaLix.Baseball.ReceiveType.Sliding);
            }

            if ((value & ReceiveType.Standing) != 0)
            {
                result.Add(LanvaLix.Baseball.ReceiveType.Standing);
            }

            if ((value & ReceiveType.OnKnees) != 0)
            {
                result.Add(LanvaLix.Baseball.ReceiveType.OnKnees);
            }

            if ((value & ReceiveType.Spinning) != 0)
            {
                result.Add(LanvaLix.Baseball.ReceiveType.Spinning);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Describes how a dropped third strike came about, judged from the at-bat's last pitch. An
        /// at-bat whose result is not DroppedThirdStrike, or that has no last pitch, is Unknown.
        /// The checks run in the order strike taken, foul bunt, swinging strike, foul, bunt, and
        /// the first that holds wins. The first four test the pitch result; the bunt test is made
        /// on the pitch itself.
        /// </summary>
        internal static LanvaLix.Baseball.ThirdStrikeKind GetThirdStrikeKind(AtBat atBat)
        {
            var lastPitch = atBat.LastPitch;
            if (atBat.Result != AtBatResult.DroppedThirdStrike || lastPitch == null)
            {
                return LanvaLix.Baseball.ThirdStrikeKind.Unknown;
            }

            if (lastPitch.Result.IsStrikeTaken())
            {
                return LanvaLix.Baseball.ThirdStrikeKind.Looking;
            }

            if (lastPitch.Result.IsFoulBunt())
            {
                return LanvaLix.Baseball.ThirdStrikeKind.FoulBunt;
            }

            if (lastPitch.Result.IsStrikeSwing())
            {
                return LanvaLix.Baseball.ThirdStrikeKind.Swinging;
            }

            if (lastPitch.Result.IsFoul())
            {
                return LanvaLix.Baseball.ThirdStrikeKind.Foul;
            }

            if (lastPitch.IsBunt())
            {
                return LanvaLix.Baseball.ThirdStrikeKind.Bunt;
            }

            return LanvaLix.Baseball.ThirdStrikeKind.Unknown;
        }

        /// <summary>
        /// Only the two inside-the-park results get a specific kind. Every other at-bat, including
        /// an ordinary HomeRun, returns Unknown.
        /// </summary>
        internal static LanvaLix.Baseball.HomeRunKind GetHomeRunKind(AtBat atBat)
        {
            switch (atBat.Result)
            {
                case AtBatResult.InsideTheParkHomeRun: return LanvaLix.Baseball.HomeRunKind.InsideThePark;
                case AtBatResult.InsideTheParkHomeRunWithError: return LanvaLix.Baseball.HomeRunKind.InsideTheParkWithError;
            }

            return LanvaLix.Baseball.HomeRunKind.Unknown;
        }

        /// <summary>
        /// Out, IntoDouble and Destroyed keep their names. Every other value falls to
        /// NotDestroyedNotOut, not to an Unknown member.
        /// </summary>
        internal static LanvaLix.Baseball.HoldingRunner GetHoldingRunner(HoldingRunner holdingRunnerOn1B)
        {
            switch (holdingRunnerOn1B)
            {
                case HoldingRunner.Out: return LanvaLix.Baseball.HoldingRunner.Out;
                case HoldingRunner.IntoDouble: return LanvaLix.Baseball.HoldingRunner.IntoDouble;
                case HoldingRunner.Destroyed: return LanvaLix.Baseball.HoldingRunner.Destroyed;
            }

            return LanvaLix.Baseball.HoldingRunner.NotDestroyedNotOut;
        }

        /// <summary>
        /// Maps the log status onto the shared game status. Unscheduled is stored as Scheduled, and
        /// Suspended as RainDelay. An unlisted status throws NotSupportedException instead of
        /// returning a fallback, so CreateGame and CreateSharedGame also throw for such a status.
        /// </summary>
        public static LanvaLix.Sport.GameStatus Convert(GameLogStatus logStatus)
        {
            switch (logStatus)
            {
                case GameLogStatus.Unscheduled: return LanvaLix.Sport.GameStatus.Scheduled;
                case GameLogStatus.InProgress: return LanvaLix.Sport.GameStatus.InProgress;
                case GameLogStatus.Finished: return LanvaLix.Sport.GameStatus.Final;
                case GameLogStatus.Suspended: return LanvaLix.Sport.GameStatus.RainDelay;
                case GameLogStatus.Canceled: return LanvaLix.Sport.GameStatus.Canceled;
                default: throw new NotSupportedException<GameLogStatus>(logStatus);
            }
        }

        /// <summary>
        /// Builds the full stored player document. A null or zero weight or height is written as 1,
        /// so Weight null gives 1 and Weight 82 stays 82. Debut is always the minimum DateTime
        /// tagged UTC. A missing or default birth date becomes DbConstants.Players.MinBirthDate; a
        /// real birth date keeps its ticks and is relabelled UTC by SpecifyKind, not converted.
        /// Name repeats LastName, and Owner follows SetOwner through CreateOwnerRef.
        /// </summary>
        public static LanvaLix.Sport.BaseballPlayer CreatePlayer(Player player)
        {
            var result = new LanvaLix.Sport.BaseballPlayer
            {
                Id = player.Id.Id,
                Iid = player.Id.Iid,
                FirstName = player.FirstName,
                LastName = player.LastName,
                Name = player.LastName,
                Owner = CreateOwnerRef(player.Owner),
                Sport = ModelToDbRefConverter.CreateSportRef(player.IsBaseball()),
                DefaultPosition = CreatePositionRef(player.Position),
                ExternalSourceIds = CreateExternalSourceIds(player.ExternalSourceIds),
                SourceInfo = CreateSourceInfo(player.SourceInfo),
                Throws = Convert(player.PitchHand),
                Bats = Convert(player.BatHand),
                Weight = player.Weight.GetValueOrDefault() != 0 ? player.Weight.GetValueOrDefault() : 1,
                Height = player.Height.GetValueOrDefault() != 0 ? player.Height.GetValueOrDefault() : 1,
                Debut = DateTime.SpecifyKind(default(DateTime), DateTimeKind.Utc),
                BirthDate = (player.BirthDate.GetValueOrDefault() == default(DateTime)
                    ? DbConstants.Players.MinBirthDate
                    : DateTime.SpecifyKind(player.BirthDate.GetValueOrDefault(), DateTimeKind.Utc)),
                BirthPlace = player.BirthPlace,
                HomeTown = player.HomeTown,
                HomeState = player.HomeState,
                CountryOfOrigin = CreateCountryRef(player.Country),
                Number = player.Number
            };

            return result;
        }

        /// <summary>
        /// Shared builder for the practice participant documents (coach, machine and three ghost
        /// runners); the generic type only picks the concrete document class. It copies identity,
        /// names, sport and default position. Unlike CreatePlayer, it sets no owner, external ids,
        /// hands, physical data or dates.
        /// </summary>
        private static TPlayer CreatePracticePlayer<TPlayer>(Player player)
            where TPlayer : LanvaLix.Sport.BaseballPlayer, new()
        {
            var result = new TPlayer
            {
                Id = player.Id.Id,
                Iid = player.Id.Iid,
                FirstName = player.FirstName,
                LastName = player.LastName,
                Name = player.LastName,
                Sport = ModelToDbRefConverter.CreateSportRef(player.IsBaseball()),
                DefaultPosition = CreatePositionRef(player.Position)
            };

            return result;
        }

        /// <summary>
        /// Each of the five wrappers below fixes TPlayer to one practice document type.
        /// </summary>
        public static LanvaLix.Sport.PracticeCoach CreatePracticeCoach(Player player)
            => CreatePracticePlayer<LanvaLix.Sport.PracticeCoach>(player);

        public static LanvaLix.Sport.PracticeMachine CreatePracticeMachine(Player player)
            => CreatePracticePlayer<LanvaLix.Sport.PracticeMachine>(player);

        public static LanvaLix.Sport.PracticeGhostRunnerA CreateGhostRunnerA(Player player)
            => CreatePracticePlayer<LanvaLix.Sport.PracticeGhostRunnerA>(player);

        public static LanvaLix.Sport.PracticeGhostRunnerB CreateGhostRunnerB(Player player)
            => CreatePracticePlayer<LanvaLix.Sport.PracticeGhostRunnerB>(player);

        public static LanvaLix.Sport.PracticeGhostRunnerC CreateGhostRunnerC(Player player)
            => CreatePracticePlayer<LanvaLix.Sport.PracticeGhostRunnerC>(player);

        /// <summary>
        /// Umpires become Referee documents. Sport comes from the caller's flag rather than from
        /// the umpire. Birth date and debut are both the minimum DateTime tagged UTC, because no
        /// dates are read from the umpire.
        /// </summary>
        public static LanvaLix.Sport.Referee CreateReferee(Umpire umpire, bool isBaseball)
        {
            var result = new LanvaLix.Sport.Referee
            {
                Id = umpire.Id.Id,
                Iid = umpire.Id.Iid,
                FirstName = umpire.FirstName,
                LastName = umpire.LastName,
                Name = umpire.LastName,
                Owner = CreateOwnerRef(umpire.Owner),
                Sport = ModelToDbRefConverter.CreateSportRef(isBaseball),
                BirthDate = DateTime.SpecifyKind(default(DateTime), DateTimeKind.Utc),
                Debut = DateTime.SpecifyKind(default(DateTime), DateTimeKind.Utc)
            };

            return result;
        }

        /// <summary>
        /// A null stadium gives null. Sport is taken from the caller, and Owner follows SetOwner.
        /// CreateVenueRef below builds the smaller reference form of the same stadium.
        /// </summary>
        public static LanvaLix.Sport.Venue CreateVenue(Stadium stadium, bool isBaseball)
        {
            if (stadium == null)
            {
                return null;
            }

            var result = new LanvaLix.Sport.Venue
            {
                Id = stadium.Id.Id,
                Iid = stadium.Id.Iid,
                Name = stadium.Name,
                Location = stadium.Location,
                Sport = ModelToDbRefConverter.CreateSportRef(isBaseball),
                Owner = CreateOwnerRef(stadium.Owner),
            };

            return result;
        }

        /// <summary>
        /// Team document in which Name is the short name and FullName the long one. The league,
        /// conference and division references are all read through team.Division, so the team needs
        /// a division with a conference. A null team returns null.
        /// </summary>
        public static LanvaLix.Sport.Team CreateTeam(Team team, bool isBaseball)
        {
            if (team == null)
            {
                return null;
            }

            var result = new LanvaLix.Sport.Team
            {
                Id = team.Id.Id,
                Iid = team.Id.Iid,
                Name = team.ShortName,
                FullName = team.FullName,
                Abbreviation = team.Abbreviation,
                Owner = CreateOwnerRef(team.Owner),
                League = ModelToDbRefConverter.CreateLeagueRef(team.Division.Conference.League),
                Conference = ModelToDbRefConverter.CreateConferenceRef(team.Division.Conference),
                Division = ModelToDbRefConverter.CreateDivisionRef(team.Division),
                Sport = ModelToDbRefConverter.CreateSportRef(isBaseball),
                ExternalSourceIds = CreateExternalSourceIds(team.ExternalSourceIds),
                SourceInfo = CreateSourceInfo(team.SourceInfo)
            };

            return result;
        }

        /// <summary>
        /// Convenience overload that uses the game's own last logged inning half.
        /// </summary>
        public static BaseballTeamLoggerBaseballGameAnnotation CreateGameAnnotation(Game game)
            => CreateGameAnnotation(game, game.LastLoggedInningHalf);

        /// <summary>
        /// Builds the annotation document kept beside a game. It takes its own identity from
        /// AnnotationId, while Document points back to the game through game.Id, so the annotation
        /// and the game keep separate ids. Copied data fields are stored as enum names through
        /// ConvertToCopiedDataFields. When a last logged half is given, its inning's DisplayIndex
        /// and whether it is the top half are recorded; with null, both stay unset.
        /// </summary>
        public static BaseballTeamLoggerBaseballGameAnnotation CreateGameAnnotation(Game game,
            InningHalf lastLoggedHalf)
        {
            if (game == null)
            {
                throw new ArgumentNullException(nameof(game));
            }

            var result = new BaseballTeamLoggerBaseballGameAnnotation
            {
                Id = game.AnnotationId.Id,
                Iid = game.AnnotationId.Iid,
                FlagsCount = game.FlagsCount,
                NotesCount = game.NotesCount,
                ExternalGameId = game.ExternalGameId,
                ExternalStadium = game.ExternalStadium,
                NonBipClipLength = game.NonBipClipLength,
                BipClipLength = game.BipClipLength,
                CopiedDataFields = ConvertToCopiedDataFields(game.CopiedExternalDataFields),
                FileType = game.ExternalFileType,
            };

            if (lastLoggedHalf != null)
            {
                result.LastLoggedInning = lastLoggedHalf.Inning.DisplayIndex;
                result.LastLoggedInningTop = lastLoggedHalf.Kind == InningHalfKind.TopHalf;
            }

            // Document and Owner are assigned after the initializer. CreateDocumentRef yields null
            // for an empty game id, and CreateOwnerRef yields null when SetOwner is off.
            result.Document = CreateDocumentRef(game.Id);
            result.Owner = CreateOwnerRef(game.Owner);

            return result;
        }

        /// <summary>
        /// Practice-session counterpart of CreateGameAnnotation with the same field mapping. The
        /// difference is that the last logged half always comes from the session itself, with no
        /// overload to pass another.
        /// </summary>
        public static PracticeSessionAnnotation CreatePracticeSessionAnnotation(Pelberia.Baseball.Model.Practice.PracticeSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            var result = new PracticeSessionAnnotation
            {
                Id = session.AnnotationId.Id,
                Iid = session.AnnotationId.Iid,
                FlagsCount = session.FlagsCount,
                NotesCount = session.NotesCount,
                ExternalStadium = session.ExternalStadium,
                NonBipClipLength = session.NonBipClipLength,
                BipClipLength = session.BipClipLength,
                CopiedDataFields = ConvertToCopiedDataFields(session.CopiedExternalDataFields),
                FileType = session.ExternalFileType,
                ExternalGameId = session.ExternalGameId
            };

            var lastLoggedHalf = session.LastLoggedInningHalf;
            if (lastLoggedHalf != null)
            {
                result.LastLoggedInning = lastLoggedHalf.Inning.DisplayIndex;
                result.LastLoggedInningTop = lastLoggedHalf.Kind == InningHalfKind.TopHalf;
            }

            result.Document = CreateDocumentRef(session.Id);
            result.Owner = CreateOwnerRef(session.Owner);

            return result;
        }

        /// <summary>
        /// Converts a lineup shift by passing on the shift's position and batting order. A shift
        /// with a batting order therefore becomes a Batting lineup entry.
        /// </summary>
        public static LanvaLix.Sport.BaseballGamePlayer CreateGamePlayer(IGamePlayerShift shift)
        {
            if (shift == null)
            {
                throw new ArgumentNullException(nameof(shift));
            }

            return CreateGamePlayer(shift.GamePlayer, shift.Position, shift.BatOrder);
        }

        /// <summary>
        /// Converts a player with no shift context. The position is FieldPosition.Unknown, which
        /// makes Position null, and there is no bat order, so the lineup is Fielding.
        /// </summary>
        public static LanvaLix.Sport.BaseballGamePlayer CreateGamePlayer(GamePlayer player)
        {
            if (player == null)
            {
                throw new ArgumentNullException(nameof(player));
            }

            return CreateGamePlayer(player, FieldPosition.Unknown);
        }

        /// <summary>
        /// Core game-player builder. The full player document is embedded through CreatePlayer
        /// rather than as a reference. The game reference comes from ModelToDbRefConverter and is
        /// cast to GameRef. Owner is the game's owner, not the player's. CustomPosition comes from
        /// the roster position, while Position is the one passed in.
        /// </summary>
        private static LanvaLix.Sport.BaseballGamePlayer CreateGamePlayer(GamePlayer player,
            FieldPosition position, int? batOrder = null)
        {
            if (player == null)
            {
                throw new ArgumentNullException(nameof(player));
            }

            var result = new LanvaLix.Sport.BaseballGamePlayer
            {
                Id = player.Id.Id,
                Iid = player.Id.Iid,
                IsHome = player.GameTeam.IsHomeTeam,
                LoggerCreated = player.IsManuallyAdded,
                Number = player.Number,
                Sport = ModelToDbRefConverter.CreateSportRef(player.Player.IsBaseball()),
                Game = (LanvaLix.Sport.GameRef)ModelToDbRefConverter.CreateGameRef(player.GameTeam.Game),
                Player = CreatePlayer(player.Player),
                Position = CreatePositionRef(position),
                CustomPosition = CreatePositionRef(player.RosterPosition),
                Owner = CreateOwnerRef(player.GameTeam.Game.Owner)
            };

            // Any bat order, even 0, marks a batting lineup entry; only a null bat order gives
            // Fielding. For example, batOrder 3 sets BatOrder to 3 and Lineup to Batting.
            if (batOrder != null)
            {
                result.BatOrder = batOrder.Value;
                result.Lineup = LanvaLix.Sport.BaseballLineupType.Batting;
            }
            else
            {
                result.Lineup = LanvaLix.Sport.BaseballLineupType.Fielding;
            }

            return result;
        }

        /// <summary>
        /// Practice counterpart of CreateGamePlayer(IGamePlayerShift). The time-zone provider is
        /// required because the embedded session is converted in full.
        /// </summary>
        public static LanvaLix.Baseball.Practice.PracticeSessionPlayer CreatePracticeSessionPlayer(
            IGamePlayerShift shift, ITimeZonesProvider timeZonesProvider)
        {
            if (shift == null)
            {
                throw new ArgumentNullException(nameof(shift));
            }

            return CreatePracticeSessionPlayer(shift.GamePlayer, timeZonesProvider, shift.Position, shift.BatOrder);
        }

        /// <summary>
        /// Shift-free form, so Position becomes null and the lineup is Fielding, as in the game
        /// version.
        /// </summary>
        public static LanvaLix.Baseball.Practice.PracticeSessionPlayer CreatePracticeSessionPlayer(GamePlayer player,
            ITimeZonesProvider timeZonesProvider)
        {
            if (player == null)
            {
                throw new ArgumentNullException(nameof(player));
            }

            return CreatePracticeSessionPlayer(player, timeZonesProvider, FieldPosition.Unknown);
        }

        /// <summary>
        /// The player's game must be a practice session; any other game type throws
        /// NotSupportedException naming that type. Each call converts the whole session with its
        /// line score through CreatePracticeSession, so every player document carries its own copy
        /// of the session. UserCreated takes IsManuallyAdded, as LoggerCreated does in the game
        /// version.
        /// </summary>
        private static LanvaLix.Baseball.Practice.PracticeSessionPlayer CreatePracticeSessionPlayer(GamePlayer player,
            ITimeZonesProvider timeZonesProvider,
            FieldPosition position, int? batOrder = null)
        {
            if (player == null)
            {
                throw new ArgumentNullException(nameof(player));
            }

            var session = player.GameTeam.Game as Pelberia.Baseball.Model.Practice.PracticeSession;
            // The cast uses as, so a regular game reaches this check with session set to null.
            if (session == null) throw new NotSupportedException<Type>(player.GameTeam.Game.GetType());

            var result = new LanvaLix.Baseball.Practice.PracticeSessionPlayer
            {
                Id = player.Id.Id,
                Iid = player.Id.Iid,
                Type = player.PracticeSessionPlayerType,
                IsHome = player.GameTeam.IsHomeTeam,
                UserCreated = player.IsManuallyAdded,
                Number = player.Number,
                Session = CreatePracticeSession(session, timeZonesProvider, true),
                Player = CreatePlayer(player.Player),
                Position = CreatePositionRef(position),
                CustomPosition = CreatePositionRef(player.RosterPosition),
                Owner = CreateOwnerRef(player.GameTeam.Game.Owner)
            };

            if (batOrder != null)
            {
                result.BatOrder = batOrder.Value;
                result.Lineup = LanvaLix.Sport.BaseballLineupType.Batting;
            }
            else
            {
                result.Lineup = LanvaLix.Sport.BaseballLineupType.Fielding;
            }

            return result;
        }

        /// <summary>
        /// Builds the game-umpire document. A null game throws ArgumentNullException, and a game
        /// without an umpire throws InvalidOperationException. The position is always
        /// FieldPosition.Ump, built through CreatePosition with the season's league. The referee is
        /// created with the game's sport.
        /// </summary>
        public static LanvaLix.Sport.BaseballGameUmpire CreateGameUmpire(Game game)
        {
            if (game == null)
            {
                throw new ArgumentNullException(nameof(game));
            }

            if (game.Umpire == null)
            {
                throw new InvalidOperationException($"Game {game} has no umpire.");
            }

            var result = new LanvaLix.Sport.BaseballGameUmpire
            {
                Sport = ModelToDbRefConverter.CreateSportRef(game.IsBaseball()),
                Game = (LanvaLix.Sport.GameRef)ModelToDbRefConverter.CreateGameRef(game),
                Owner = CreateOwnerRef(game.Owner),
                Player = CreateReferee(game.Umpire, game.IsBaseball()),
                Position = CreatePosition(FieldPosition.Ump, game.Season.League, game.IsBaseball())
            };

            return result;
        }

        /// <summary>
        /// Full position document, as opposed to CreatePositionRef. The null rules and the Id/Iid
        /// are the same: an Unknown or unmapped position gives null. Name, however, is the raw enum
        /// name without Humanizer, and sport and league references are attached.
        /// </summary>
        internal static LanvaLix.Sport.Position CreatePosition(FieldPosition position, League league,
            bool isBaseball)
        {
            if (position == FieldPosition.Unknown)
            {
                return null;
            }

            if (!DbConstants.FieldPositions.Mapping.TryGetValue(position, out var id))
            {
                return null;
            }

            var result = new LanvaLix.Sport.Position
            {
                Id = id,
                Iid = (uint)position.ToDbValue(),
                Name = position.ToString(),
                Abbreviation = position.GetAbbreviation(),
                Sport = ModelToDbRefConverter.CreateSportRef(isBaseball),
                League = ModelToDbRefConverter.CreateLeagueRef(league)
            };

            return result;
        }

        /// <summary>
        /// Builds the stored game document, and both arguments are required. includeLineScore
        /// decides whether the always-created empty line score is filled with per-team totals and
        /// innings. setGameScore picks the score source: the teams' counted runs when true,
        /// game.Score otherwise. Times follow the game's time zone when it has one.
        /// </summary>
        public static LanvaLix.Sport.Baseball.BaseballGame CreateGame(Game game, ITimeZonesProvider
                timeZoneProvider,
            bool includeLineScore = false, bool setGameScore = false)
        {
            if (game == null)
            {
                throw new ArgumentNullException(nameof(game));
            }

            if (timeZoneProvider == null)
            {
                throw new ArgumentNullException(nameof(timeZoneProvider));
            }

            // Ids is written as 0 while SetOwner is true and is copied from the game only when
            // owner output is off. Name is built as away @ home from short names, with null-safe
            // access, so a missing away team leaves that side empty, giving " @ X".
            var result = new LanvaLix.Sport.Baseball.BaseballGame
            {
                Id = game.Id.Id,
                Iid = game.Id.Iid,
                Ids = SetOwner ? 0 : game.Ids,
                DoubleHeader = (int)game.DoubleHeader,
                IsTrainingGame = game.IsTrainingGame,
                IsPracticeGame = game.IsPracticeGame,
                Name = $"{game.AwayTeam.Team?.ShortName} @ {game.HomeTeam.Team?.ShortName}",
                VideoSource = game.VideoSource,
                Comment = game.Comment,
                SourceInfo = CreateSourceInfo(game.SourceInfo)
            };

            // Training games replace the generated matchup name with their own Name.
            if (game.IsTrainingGame)
            {
                result.Name = game.Name;
            }

            result.Date = ModelToDbRefConverter.ConvertDate(game.Date);
            result.Competition = ModelToDbRefConverter.CreateCompetitionRef(game.Competition);
            // LinkedGame is null when LinkedGameId is EntityId.Empty. Status goes through
            // Convert(GameLogStatus), which throws for an unlisted status.
            result.LinkedGame = CreateDocumentRef(game.LinkedGameId);
            result.Status = Convert(game.LogStatus);
            result.Sport = ModelToDbRefConverter.CreateSportRef(game.IsBaseball());
            result.Venue = CreateVenueRef(game.Stadium);
            result.Owner = CreateOwnerRef(game.Owner);
            result.Phase = game.LogPhase;
            result.OpsPhase = game.OpsPhase;
            // Labels is always a new list. The pitch-com lists are copied when present and left
            // null when the game's lists are null.
            result.Labels = game.Labels.Select(CreateTrainingWorkoutLabel).ToList();
            result.PitchComAwayTeam = game.PitchComAwayTeam?.ToList();
            result.PitchComHomeTeam = game.PitchComHomeTeam?.ToList();
            // Season and league references are set together, and only when the game has a season.
            if (game.Season != null)
            {
                result.Season = ModelToDbRefConverter.CreateSeasonRef(game.Season);
                result.League = ModelToDbRefConverter.CreateLeagueRef(game.Season.League);
            }

            if (game.AwayTeam.Team != null)
            {
                result.AwayTeam = ModelToDbRefConverter.CreateTeamRef(game.AwayTeam.Team);
            }

            if (game.HomeTeam.Team != null)
            {
                result.HomeTeam = ModelToDbRefConverter.CreateTeamRef(game.HomeTeam.Team);
            }

            // Without a time zone, the ticks of Date are taken as already UTC and only the kind is
            // set, so 19:00 stays 19:00 UTC. With a time zone, the provider supplies both the
            // stored zone key and the converted UTC time.
            if (game.TimeZone == null)
            {
                result.Utc = new DateTime(game.Date.Ticks, DateTimeKind.Utc);
            }
            else
            {
                result.TimeZone = timeZoneProvider.GetTimeZoneKey(game.TimeZone);
                result.Utc = timeZoneProvider.ConvertToUtc(game.Date, game.TimeZone);
            }

            // ToUniversalTime depends on the value's Kind. A Utc value is kept, while a Local or
            // Unspecified value is treated as local time and shifted.
            if (game.LogDate.HasValue)
            {
                result.LogDate = game.LogDate.Value.ToUniversalTime();
            }

            // The line score is always set. Without includeLineScore its total items keep their
            // default values and Innings stays empty.
            result.LineScore = CreateEmptyLineScore();

            // With setGameScore, the scores come from the teams' RunsCount, the same numbers
            // FillLineScore writes to Runs; otherwise they come from game.Score.
            if (setGameScore)
            {
                result.AwayScore = game.AwayTeam.RunsCount;
                result.HomeScore = game.HomeTeam.RunsCount;
            }
            else
            {
                result.AwayScore = game.Score.Away;
                result.HomeScore = game.Score.Home;
            }

            if (game.Created.HasValue)
            {
                result.Created = game.Created.Value;
            }

            if (includeLineScore)
            {
                FillLineScore(game, result.LineScore);
            }

            return result;
        }

        /// <summary>
        /// Practice-session document, built like CreateGame with three differences. Type comes from
        /// PracticeType. Name is away @ home only when HasAwayTeam, otherwise just the home team's
        /// short name. A line score exists only for intrasquad sessions, and includeLineScore then
        /// decides whether it is filled. Both arguments must be non-null.
        /// </summary>
        public static LanvaLix.Baseball.Practice.PracticeSession CreatePracticeSession(
            Pelberia.Baseball.Model.Practice.PracticeSession practiceSession,
            ITimeZonesProvider timeZoneProvider,
            bool includeLineScore)
        {
            if (practiceSession == null)
            {
                throw new ArgumentNullException(nameof(practiceSession));
            }

            if (timeZoneProvider == null)
            {
                throw new ArgumentNullException(nameof(timeZoneProvider));
            }

            LanvaLix.Baseball.Practice.PracticeSession result = new LanvaLix.Baseball.Practice.PracticeSession
            {
                Id = practiceSession.Id.Id,
                Iid = practiceSession.Id.Iid,
                Type = practiceSession.PracticeType,
                DoubleHeader = (int)practiceSession.DoubleHeader,
                Name = practiceSession.HasAwayTeam
                    ? $"{practiceSession.AwayTeam.Team.ShortName} @ {practiceSession.HomeTeam.Team.ShortName}"
                    : practiceSession.HomeTeam.Team.ShortName,
                Date = ModelToDbRefConverter.ConvertDate(practiceSession.Date),
                Sport = ModelToDbRefConverter.CreateSportRef(practiceSession.IsBaseball()),
                Owner = CreateOwnerRef(practiceSession.Owner),
                SourceInfo = CreateSourceInfo(practiceSession.SourceInfo),
                Labels = practiceSession.Labels.Select(CreateTrainingWorkoutLabel).ToList(),
                PitchComAwayTeam = practiceSession.PitchComAwayTeam?.ToList(),
                PitchComHomeTeam = practiceSession.PitchComHomeTeam?.ToList()
            };

            if (practiceSession.Season != null)
            {
                result.Season = ModelToDbRefConverter.CreateSeasonRef(practiceSession.Season);
                result.League = ModelToDbRefConverter.CreateLeagueRef(practiceSession.Season.League);
            }

            if (practiceSession.HasAwayTeam)
            {
                result.AwayTeam = ModelToDbRefConverter.CreateTeamRef(practiceSession.AwayTeam.Team);
            }

            if (practiceSession.HomeTeam.Team != null)
            {
                result.HomeTeam = ModelToDbRefConverter.CreateTeamRef(practiceSession.HomeTeam.Team);
            }

            // Same time handling as CreateGame: with no zone, the ticks of Date are relabelled
            // UTC; otherwise the provider converts the time and supplies the zone key.
            if (practiceSession.TimeZone == null)
            {
                result.Utc = new DateTime(practiceSession.Date.Ticks, DateTimeKind.Utc);
            }
            else
            {
                result.TimeZone = timeZoneProvider.GetTimeZoneKey(practiceSession.TimeZone);
                result.Utc = timeZoneProvider.ConvertToUtc(practiceSession.Date, practiceSession.TimeZone);
            }

            if (practiceSession.LogDate.HasValue)
            {
                result.LogDate = practiceSession.LogDate.Value.ToUniversalTime();
            }

            // Sessions of any other type get no line score here, so LineScore keeps the document's
            // default value.
            if (practiceSession.PracticeType == Pelberia.Baseball.Model.Practice.PracticeSessionType.Intrasquad)
            {
                result.LineScore = CreateEmptyLineScore();

                if (includeLineScore)
                {
                    FillLineScore(practiceSession, result.LineScore);
                }
            }

            if (practiceSession.Created.HasValue)
            {
                result.Created = practiceSession.Created.Value;
            }

            return result;
        }

        /// <summary>
        /// Reference form of a venue, holding only the id pair and name. A null stadium gives null,
        /// which leaves Venue unset on the game.
        /// </summary>
        private static BasicMonikerRef CreateVenueRef(Stadium stadium)
        {
            if (stadium == null)
            {
                return null;
            }

            return new BasicMonikerRef
            {
                Id = stadium.Id.Id,
                Iid = stadium.Id.Iid,
                Name = stadium.Name
            };
        }

        /// <summary>
        /// Every total and the Innings list are allocated up front. FillLineScore depends on this
        /// because it writes into these objects without checking them for null.
        /// </summary>
        public static LanvaLix.Sport.Baseball.LineScore CreateEmptyLineScore()
        {
            return new LanvaLix.Sport.Baseball.LineScore
            {
                Errors = new LanvaLix.Sport.Baseball.LineScoreItem(),
                Hits = new LanvaLix.Sport.Baseball.LineScoreItem(),
                Runs = new LanvaLix.Sport.Baseball.LineScoreItem(),
                HomeRuns = new LanvaLix.Sport.Baseball.LineScoreItem(),
                StolenBases = new LanvaLix.Sport.Baseball.LineScoreItem(),
                Strikeouts = new LanvaLix.Sport.Baseball.LineScoreItem(),
                Innings = new List<LanvaLix.Sport.Baseball.LineScoreItem>()
            };
        }

        /// <summary>
        /// Copies the three source fields; a null source gives null, leaving SourceInfo unset on
        /// the owning document.
        /// </summary>
        internal static LanvaLix.Sport.SourceInfo CreateSourceInfo(SourceInfo gameSourceInfo)
        {
            if (gameSourceInfo == null) return null;
            return new LanvaLix.Sport.SourceInfo()
            {
                SourceTeamId = gameSourceInfo.SourceTeamId,
                SourceTeamName = gameSourceInfo.SourceTeamName,
                SourceId = gameSourceInfo.SourceId
            };
        }

        /// <summary>
        /// Country reference for a player's CountryOfOrigin; a null country gives null.
        /// </summary>
        internal static BasicMonikerRef CreateCountryRef(Country country)
        {
            if (country == null) return null;

            return new BasicMonikerRef()
            {
                Id = country.Id.Id,
                Iid = country.Id.Iid,
                Name = country.Name
            };
        }

        /// <summary>
        /// Fills an existing line score, normally one from CreateEmptyLineScore. Totals are
        /// assigned, so refilling overwrites them, but inning items are appended, so Innings should
        /// start empty. Innings run from 1 to the last non-empty inning's DisplayIndex, so trailing
        /// empty innings are dropped: with innings 1-9 where 8 and 9 are empty, seven items are
        /// added. If every inning is empty, only the totals are set.
        /// </summary>
        public static void FillLineScore(Game game, LanvaLix.Sport.Baseball.LineScore result)
        {
            result.Errors.Away = game.AwayTeam.ErrorsCount;
            result.Errors.Home = game.HomeTeam.ErrorsCount;
            result.Hits.Away = game.AwayTeam.HitsCount;
            result.Hits.Home = game.HomeTeam.HitsCount;
            result.Runs.Away = game.AwayTeam.RunsCount;
            result.Runs.Home = game.HomeTeam.RunsCount;
            result.HomeRuns.Away = game.AwayTeam.HomeRunsCount;
            result.HomeRuns.Home = game.HomeTeam.HomeRunsCount;
            result.StolenBases.Away = game.AwayTeam.StolenBasesCount;
            result.StolenBases.Home = game.HomeTeam.StolenBasesCount;
            result.Strikeouts.Away = game.AwayTeam.StrikeoutsCount;
            result.Strikeouts.Home = game.HomeTeam.StrikeoutsCount;

            var lastInning = game.Innings.LastOrDefault(i => !i.IsEmpty);
            if (lastInning == null) return;
            for (var i = 1; i <= lastInning.DisplayIndex; ++i)
            {
                var item = new LanvaLix.Sport.Baseball.LineScoreItem();
                // Innings are looked up by display index. A null result still adds an item with
                // default scores, so Innings[i - 1] always stands for inning i.
                var inning = game[i];
                if (inning != null)
                {
                    item.Away = inning.Top.Score;
                    item.Home = inning.Bottom.Score;
                }

                result.Innings.Add(item);
            }
        }

        /// <summary>
        /// Same algorithm as the public game version, reading the practice session's teams and
        /// innings instead. CreatePracticeSession calls it only for intrasquad sessions.
        /// </summary>
        private static void FillLineScore(Pelberia.Baseball.Model.Practice.PracticeSession practiceSession,
            LanvaLix.Sport.Baseball.LineScore result)
        {
            result.Errors.Away = practiceSession.AwayTeam.ErrorsCount;
            result.Errors.Home = practiceSession.HomeTeam.ErrorsCount;
            result.Hits.Away = practiceSession.AwayTeam.HitsCount;
            result.Hits.Home = practiceSession.HomeTeam.HitsCount;
            result.Runs.Away = practiceSession.AwayTeam.RunsCount;
            result.Runs.Home = practiceSession.HomeTeam.RunsCount;
            result.HomeRuns.Away = practiceSession.AwayTeam.HomeRunsCount;
            result.HomeRuns.Home = practiceSession.HomeTeam.HomeRunsCount;
            result.StolenBases.Away = practiceSession.AwayTeam.StolenBasesCount;
            result.StolenBases.Home = practiceSession.HomeTeam.StolenBasesCount;
            result.Strikeouts.Away = practiceSession.AwayTeam.StrikeoutsCount;
            result.Strikeouts.Home = practiceSession.HomeTeam.StrikeoutsCount;

            var lastInning = practiceSession.Innings.LastOrDefault(i => !i.IsEmpty);
            if (lastInning == null) return;
            for (var i = 1; i <= lastInning.DisplayIndex; ++i)
            {
                var item = new LanvaLix.Sport.Baseball.LineScoreItem();
                var inning = practiceSession[i];
                if (inning != null)
                {
                    item.Away = inning.Top.Score;
                    item.Home = inning.Bottom.Score;
                }

                result.Innings.Add(item);
            }
        }

        /// <summary>
        /// Turns the copied-fields flags into names. None and All are each written as their single
        /// name. Any other value lists every defined member whose bits are all present, so combined
        /// members can appear alongside single ones. The default (zero) value is excluded first,
        /// because HasFlag with zero is true for every value and would otherwise always be listed.
        /// </summary>
        internal static string[] ConvertToCopiedDataFields(DataFieldsToCopy dataFieldsToCopy)
        {
            switch (dataFieldsToCopy)
            {
                case DataFieldsToCopy.None:
                case DataFieldsToCopy.All:
                    return new[] { dataFieldsToCopy.ToString() };

                default:
                    return Enum.GetValues(typeof(DataFieldsToCopy))
                        .Cast<DataFieldsToCopy>()
                        .Except(default(DataFieldsToCopy))
                        .Where(df => dataFieldsToCopy.HasFlag(df))
                        .Select(df => df.ToString()).ToArray();
            }
        }

        /// <summary>
        /// Copies the type and value of every id into a new list, with no filtering and without the
        /// Updated time that GetExternalIds carries. sourceIds must not be null, since Select
        /// throws on a null source.
        /// </summary>
        public static List<LanvaLix.Sport.ExternalSourceId> CreateExternalSourceIds(
            IEnumerable<Pelberia.Baseball.Model.Games.ExternalSourceId> sourceIds)
        {
            return sourceIds.Select(id => new LanvaLix.Sport.ExternalSourceId
            {
                Type = id.Type,
                Value = id.Value
            }).ToList();
        }

        /// <summary>
        /// Groups file formats by source. The listed GT and PitchTrax versions, live or not, are
        /// all GameTracker, and SC2004 is Statcrew. Unknown maps to Unknown, but any value not
        /// listed throws ArgumentOutOfRangeException instead of returning a fallback.
        /// </summary>
        public static LanvaLix.Sport.ExternalSourceType GetDbSourceType(FileTypeVersion type)
        {
            switch (type)
            {
                case FileTypeVersion.GT1:
                case FileTypeVersion.GT2:
                case FileTypeVersion.GT3:
                case FileTypeVersion.PitchTrax1:
                case FileTypeVersion.PitchTrax2:
                case FileTypeVersion.GT1Live:
                case FileTypeVersion.GT2Live:
                case FileTypeVersion.GT3Live:
                    return LanvaLix.Sport.ExternalSourceType.GameTracker;
                case FileTypeVersion.SC2004:
                    return LanvaLix.Sport.ExternalSourceType.Statcrew;
                case FileTypeVersion.IntakeForm:
                    return LanvaLix.Sport.ExternalSourceType.IntakeForm;
                case FileTypeVersion.Gambit:
                    return LanvaLix.Sport.ExternalSourceType.Gambit;

                case FileTypeVersion.Unknown:
                    return LanvaLix.Sport.ExternalSourceType.Unknown;
            }

            throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }

        /// <summary>
        /// Converts per-key external-id lists for an update, keeping the same keys. Entries whose
        /// Value is null, empty or whitespace are dropped, so a list holding a blank value and the
        /// value 123 becomes one entry, and a key can end up with an empty list. Updated is carried
        /// over here, unlike in CreateExternalSourceIds.
        /// </summary>
        public static Dictionary<string, List<LanvaLix.Sport.ExternalSourceId>> GetExternalIds(
            Dictionary<string, List<Pelberia.Baseball.Model.Games.ExternalSourceId>> teamsToUpdate)
        {
            return teamsToUpdate.ToDictionary(t => t.Key, t => t.Value.Where(v => !string.IsNullOrWhiteSpace(v.Value))
                .Select(v => new LanvaLix.Sport.ExternalSourceId()
                {
                    Type = v.Type,
                    Value = v.Value,
                    Updated = v.Updated
                }).ToList());
        }

        /// <summary>
        /// League document. Its Id string comes from an explicit conversion of the league's id, and
        /// the sport is taken from the caller.
        /// </summary>
        public static LanvaLix.Sport.League CreateLeague(Pelberia.Baseball.Model.Games.League league, bool isBaseball)
        {
            return new LanvaLix.Sport.League
            {
                Id = (string)league.Id,
                Iid = league.Id.Iid,
                Abbreviation = league.Abbreviation,
                Name = league.Name,
                Sport = ModelToDbRefConverter.CreateSportRef(isBaseball)
            };
        }

        /// <summary>
        /// The league reference is supplied by the caller rather than derived from the competition,
        /// so it may be null if the caller passes none.
        /// </summary>
        public static LanvaLix.Sport.Competition CreateCompetition(Pelberia.Baseball.Model.Games.Competition competition,
            MonikerRef leagueRef, bool isBaseball)
        {
            return new LanvaLix.Sport.Competition
            {
                Id = (string)competition.Id,
                Iid = competition.Id.Iid,
                Name = competition.Name,
                Sport = ModelToDbRefConverter.CreateSportRef(isBaseball),
                League = leagueRef
            };
        }

        /// <summary>
        /// Season document with a league reference built from the season's league through
        /// ModelToDbRefConverter.
        /// </summary>
        public static LanvaLix.Sport.Season CreateSeason(Pelberia.Baseball.Model.Games.Season season, bool isBaseball)
        {
            return new LanvaLix.Sport.Season
            {
                Id = (string)season.Id,
                Iid = season.Id.Iid,
                Name = season.Name,
                Sport = ModelToDbRefConverter.CreateSportRef(isBaseball),
                League = ModelToDbRefConverter.CreateLeagueRef(season.League)
            };
        }

        /// <summary>
        /// Extension method mapping the logging phase for the operations model. Player is stored as
        /// Line, Court and Ball keep their names, and anything else is Unknown.
        /// </summary>
        public static LanvaLix.Operations.LoggingPhase ToOperationsModel(this LoggingPhase value)
        {
            switch (value)
            {
                case LoggingPhase.Player:
                    return LanvaLix.Operations.LoggingPhase.Line;
                case LoggingPhase.Court:
                    return LanvaLix.Operations.LoggingPhase.Court;
                case LoggingPhase.Ball:
                    return LanvaLix.Operations.LoggingPhase.Ball;
                default:
                    return LanvaLix.Operations.LoggingPhase.Unknown;
            }
        }

        /// <summary>
        /// Used as a method group in CreateGame, CreatePracticeSession and
        /// CreatePracticeSessionGroup. The label's Group becomes GroupName, and Owner follows
        /// SetOwner.
        /// </summary>
        public static LanvaLix.Baseball.Practice.TrainingWorkoutLabel CreateTrainingWorkoutLabel(
            Pelberia.Baseball.Model.Practice.TrainingWorkoutLabel label)
        {
            return new LanvaLix.Baseball.Practice.TrainingWorkoutLabel
            {
                Id = (string)label.Id,
                Name = label.Name,
                GroupName = label.Group,
                Owner = CreateOwnerRef(label.Owner)
            };
        }

        /// <summary>
        /// Group document that embeds the whole session with its line score included, plus its
        /// labels and full player documents. Converting the session needs the time-zone provider,
        /// so it must be non-null.
        /// </summary>
        public static LanvaLix.Baseball.Practice.TrainingWorkoutGroup CreatePracticeSessionGroup(
            Pelberia.Baseball.Model.Practice.PracticeSessionGroup group, ITimeZonesProvider timeZoneProvider)
        {
            return new LanvaLix.Baseball.Practice.TrainingWorkoutGroup
            {
                Id = (string)group.Id,
                Index = group.Index,
                Owner = CreateOwnerRef(group.Owner),
                Session = CreatePracticeSession(group.Session, timeZoneProvider, true),
                Labels = group.Labels.Select(CreateTrainingWorkoutLabel).ToList(),
                Players = group.Players.Select(CreatePlayer).ToList(),
                AssetIds = group.AssetIds
            };
        }

        /// <summary>
        /// Builds a sharing record from the model. The league, season, competition and sharer
        /// references are built inline from their id pairs rather than through
        /// ModelToDbRefConverter, so each of those must be present. Sport is null when its id is
        /// EntityId.Empty. Status goes through Convert(GameLogStatus), which throws for an unlisted
        /// status.
        /// </summary>
        public static LanvaLix.Baseball.SharedGame CreateSharedGame(SharedGame sharedGame)
        {
            return new LanvaLix.Baseball.SharedGame
            {
                Id = sharedGame.Id.Id,
                Iid = sharedGame.Id.Iid,
                Owner = CreateOwnerRef(sharedGame.Owner),
                GameId = sharedGame.GameId,
                SharedBy = new BasicMonikerRef
                {
                    Id = sharedGame.SharedBy.Id.Id,
                    Iid = sharedGame.SharedBy.Id.Iid,
                    Name = sharedGame.SharedBy.Name
                },
                SharedToTeamIds = sharedGame.SharedToTeamIds,
                ShareDate = sharedGame.ShareDate,
                CopiedByTeamIds = sharedGame.CopiedByTeamIds,
                GameDate = sharedGame.GameDate,
                AwayTeam = ModelToDbRefConverter.CreateTeamRef(sharedGame.AwayTeam),
                HomeTeam = ModelToDbRefConverter.CreateTeamRef(sharedGame.HomeTeam),
                DoubleHeader = sharedGame.DoubleHeader,
                AwayTeamScore = sharedGame.AwayTeamScore,
                HomeTeamScore = sharedGame.HomeTeamScore,
                League = new MonikerRef
                {
                    Id = sharedGame.League.Id.Id,
                    Iid = sharedGame.League.Id.Iid,
                    Name = sharedGame.League.Name,
                    Abbr = sharedGame.League.Abbreviation
                },
                Season = new BasicMonikerRef
                {
                    Id = sharedGame.Season.Id.Id,
                    Iid = sharedGame.Season.Id.Iid,
                    Name = sharedGame.Season.Name
                },
                Competition = new BasicMonikerRef
                {
                    Id = sharedGame.Competition.Id.Id,
                    Iid = sharedGame.Competition.Id.Iid,
                    Name = sharedGame.Competition.Name
                },
                Status = Convert(sharedGame.Status),
                NumberOfAngles = sharedGame.NumberOfAngles,
                IsLinked = sharedGame.IsLinked,
                Sport = CreateDocumentRef(sharedGame.Sport),
                SharedAngles = sharedGame.SharedAngles,
                Version = sharedGame.Version,
                VersionByTeamIds = sharedGame.VersionByTeamIds,
                SharedToLeagueIds = sharedGame.SharedToLeagueIds,
                TotalAnglesCount = sharedGame.TotalAnglesCount
            };
        }

        /// <summary>
        /// Shared practice session record, following the same pattern as CreateSharedGame. A
        /// missing away team and a null player list are both stored as null. Each player becomes a
        /// PlayerRef whose Name is the full name. There is no competition, status or score, and
        /// Type is copied from the shared session.
        /// </summary>
        public static LanvaLix.Baseball.SharedPracticeSession CreateSharedPracticeSession(
            Pelberia.Baseball.Model.Practice.SharedPracticeSession sharedSession)
        {
            return new LanvaLix.Baseball.SharedPracticeSession
            {
                Id = sharedSession.Id.Id,
                Iid = sharedSession.Id.Iid,
                Owner = CreateOwnerRef(sharedSession.Owner),
                PracticeSessionId = sharedSession.PracticeSessionId,
                SharedBy = new BasicMonikerRef
                {
                    Id = sharedSession.SharedBy.Id.Id,
                    Iid = sharedSession.SharedBy.Id.Iid,
                    Name = sharedSession.SharedBy.Name
                },
                SharedToTeamIds = sharedSession.SharedToTeamIds,
                ShareDate = sharedSession.ShareDate,
                CopiedByTeamIds = sharedSession.CopiedByTeamIds,
                Type = sharedSession.Type,
                GameDate = sharedSession.GameDate,
                AwayTeam = sharedSession.AwayTeam != null
                    ? ModelToDbRefConverter.CreateTeamRef(sharedSession.AwayTeam)
                    : null,
                HomeTeam = ModelToDbRefConverter.CreateTeamRef(sharedSession.HomeTeam),
                DoubleHeader = sharedSession.DoubleHeader,
                League = new MonikerRef
                {
                    Id = sharedSession.League.Id.Id,
                    Iid = sharedSession.League.Id.Iid,
                    Name = sharedSession.League.Name,
                    Abbr = sharedSession.League.Abbreviation
                },
                Season = new BasicMonikerRef
                {
                    Id = sharedSession.Season.Id.Id,
                    Iid = sharedSession.Season.Id.Iid,
                    Name = sharedSession.Season.Name
                },
                NumberOfAngles = sharedSession.NumberOfAngles,
                Players = sharedSession.Players?.Select(p => new LanvaLix.Sport.PlayerRef
                {
                    Id = p.Id.Id,
                    Iid = p.Id.Iid,
                    Name = p.FullName,
                    LastName = p.LastName,
                    FirstName = p.FirstName
                }).ToList(),
                Sport = CreateDocumentRef(sharedSession.Sport),
                SharedAngles = sharedSession.SharedAngles,
                Version = sharedSession.Version,
                VersionByTeamIds = sharedSession.VersionByTeamIds,
                SharedToLeagueIds = sharedSession.SharedToLeagueIds,
                TotalAnglesCount = sharedSession.TotalAnglesCount
            };
        }
    }
}
