/*
 * Holds the shared helpers that game builders use to turn source records into model objects.
 * Problems are reported through the ReportError overloads. These store at most two detailed
 * exceptions per game and count every error and warning. GetBaseRunningResult screens a runner
 * movement, then hands it to a combining ConvertBaseRunningType, which weighs three narrower
 * mappings: by run type, by run kind and by at-bat result. TryToBuildBatterBaseRunning adds a
 * batter base running from the at-bat result when the pitch has none. The DataSource fixed at
 * construction decides the dataset-specific branches, including the pick-off check.
 */
using System;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using System.Linq;
using FieldPosition = Pelberia.Baseball.Model.Games.FieldPosition;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using Pitch = Pelberia.Baseball.Model.Games.Pitch;
using PitchEvent = Pelberia.Baseball.DataContracts.Baseball.PitchEvent;
using RunKind = LanvaLix.Baseball.RunKind;
using RunType = LanvaLix.Baseball.RunType;
using RunnerLocation = LanvaLix.Baseball.Consolidated.Source.RunnerLocation;
using RunnerMovement = Pelberia.Baseball.DataContracts.Source.RunnerMovement;


namespace Pelberia.Baseball.DataBuilders
{
    /// <summary>
    /// Abstract base for game builders; it carries no per-game state, only the data source chosen
    /// by the derived builder.
    /// </summary>
    public abstract class GameBuilderBase
    {
        /// <summary>
        /// Set once by the constructor and read by GetBaseRunningResult, the combining converter
        /// and HasImplicitPickOffAttempts to switch on source-specific rules.
        /// </summary>
        protected readonly DataSourceType DataSource;
        
        protected GameBuilderBase(DataSourceType dataSource)
        {
            DataSource = dataSource;
        }

        /// <summary>
        /// Convenience overload that reports into the game's own error collector, so all reports
        /// for one game share one storage cap and one set of counters.
        /// </summary>
        protected static Exception ReportError(Game game, GameErrorSeverity severity, string message,
            Exception error = null, params object[] data)
        {
            return ReportError(game.Errors, severity, message, error, data);
        }

        /// <summary>
        /// Cap on how many exceptions are stored per collector, checked against TotalErrorCount
        /// only.
        /// </summary>
        private const int _maxReportedErrorsForGame = 2;
        /// <summary>
        /// Always returns an exception for the caller to throw or ignore, but stores it only while
        /// the collector holds fewer than two counted errors. Example: the first two Error reports
        /// are stored and the counter reaches 2; a third is still returned and counted as 3, but
        /// not stored. Warnings raise TotalWarningCount rather than TotalErrorCount, so they never
        /// move the error count that the cap checks.
        /// </summary>
        protected static Exception ReportError(GameErrorInfo errorCollector, GameErrorSeverity severity, string message,
            Exception error = null, params object[] data)
        {
            // The returned exception lacks the data payload unless it is rebuilt below for
            // storage.
            var finalError = new GameException(message, error) { Severity = severity };
            if (errorCollector.TotalErrorCount < _maxReportedErrorsForGame)
            {
                // Only stored exceptions carry the extra data objects.
                finalError = new GameException(message, error, data) { Severity = severity };
                errorCollector.Add(finalError);
            }

            // Severities other than Error and Warning are stored under the same cap but raise
            // neither counter.
            switch (severity)
            {
                case GameErrorSeverity.Error:
                    errorCollector.TotalErrorCount++;
                    break;
                case GameErrorSeverity.Warning:
                    errorCollector.TotalWarningCount++;
                    break;
            }

            return finalError;
        }

        /// <summary>
        /// Shorthand that reports with Error severity.
        /// </summary>
        protected static Exception ReportError(Game game, string message, Exception error = null, params object[] data)
        {
            return ReportError(game, GameErrorSeverity.Error, message, error, data);
        }

        /// <summary>
        /// Shorthand that reports with Warning severity and no inner exception.
        /// </summary>
        protected static Exception ReportWarning(Game game, string message, params object[] data)
        {
            return ReportError(game, GameErrorSeverity.Warning, message, null, data);
        }

        /// <summary>
        /// Builds a placeholder shift whose first argument is 0, holding a fake player from the
        /// team for the game's sport. The position defaults to Unknown, and derived builders may
        /// override this.
        /// </summary>
        protected virtual IGamePlayerShift CreateFakeGamePlayerShift(GameTeam team, FieldPosition position = FieldPosition.Unknown)
        {
            return new GamePlayerShift(0, team.CreateFakePlayer(team.Game.SportId), position);
        }

        /// <summary>
        /// Decides how a runner movement is classed for this pitch. Movements with no player give
        /// None. On the TLBB dataset, so do courtesy-runner records outside a lineup change, as do
        /// movements that IsStrikeOut reports for this runner. Otherwise the result comes from the
        /// combining converter, with an optional callback that says whether the runner stands on
        /// the end base.
        /// </summary>
        protected BaseRunningType GetBaseRunningResult(IReadOnlyPitchEvent pitchEvent, RunnerMovement dbRun, Func<LineupEntry, bool> findRunnerOnEndBaseCallback = null)
        {
            // dbRun must not be null; every later step reads it.
            ModelContract.RequiresArgumentNotNull(dbRun != null, nameof(dbRun));

            if (dbRun.Player == null) return BaseRunningType.None;
            if (DataSource == DataSourceType.TLBBDataset && dbRun.LegacyEvent == RunType.CourtesyRunner &&
                pitchEvent.AtBatEventType != AtBatEventType.LineupChange)
            {
                return BaseRunningType.None;
            }

            // The batter counts as this runner if either the player id or the game-player id
            // matches.
            var isBatterRunner = pitchEvent.BatterShift.Player.Id == dbRun.Player.Id ||
                                 pitchEvent.BatterShift.GamePlayer.Id == dbRun.Player.GamePlayerRef.Id;
            if (dbRun.LegacyEvent.IsStrikeOut(isBatterRunner))
            {
                return BaseRunningType.None;
            }

            // Left null when no callback is given, so the combining converter skips its final
            // on-base override.
            bool? runnerOnEndBase = null;
            if (findRunnerOnEndBaseCallback != null)
            {
                runnerOnEndBase = findRunnerOnEndBaseCallback(dbRun.Player);
            }

            // True only for these four end locations; it becomes hasRunEndBase and decides Advance
            // versus RunnerOut when every mapping yields None.
            var byRunner = dbRun.LocationEnd == RunnerLocation.InfieldGround ||
                           dbRun.LocationEnd == RunnerLocation.InfieldFairFlies ||
                           dbRun.LocationEnd == RunnerLocation.OutfieldGround ||
                           dbRun.LocationEnd == RunnerLocation.OutfieldFairFlies;
            var baseRunningType = ConvertBaseRunningType(dbRun.LegacyEvent, dbRun.RunKind, pitchEvent.AtBat.Result, isBatterRunner, byRunner, runnerOnEndBase);
            return baseRunningType;
        }

        /// <summary>
        /// Maps a run type alone. The batter flag matters only for the batter-reached and
        /// batter-out groups, which yield None when it is false, and for RunnerOutOnBatterPlay,
        /// which yields RunnerOut only when it is false. Unlisted values fall to None.
        /// </summary>
        private static BaseRunningType ConvertBaseRunningType(RunType runType, bool batter)
        {
            switch (runType)
            {
                case RunType.WildPitch:
                    return BaseRunningType.WildPitch;
                case RunType.CourtesyRunner:
                    return BaseRunningType.CourtesyRunner;
                case RunType.Other:
                    return BaseRunningType.Other;
                case RunType.HomeRun:
                    return BaseRunningType.HomeRun;

                case RunType.CaughtStealing2B:
                case RunType.CaughtStealing3B:
                case RunType.CaughtStealingHome:
                    return BaseRunningType.CaughtStealing;

                case RunType.Error:
                    return BaseRunningType.Error;

                case RunType.AdvanceFirst:
                case RunType.AdvanceSecond:
                case RunType.AdvanceThird:
                case RunType.OtherAdvanceHome:
                    return BaseRunningType.OtherNonBipSafe;

                case RunType.Walk:
                case RunType.IntentionalWalk:
                    return BaseRunningType.Walk;
                case RunType.HitByPitch:
                    return BaseRunningType.HitByPitch;
                case RunType.Triple:
                    return BaseRunningType.Triple;
                case RunType.Double:
                    return BaseRunningType.Double;
                case RunType.AppealPlay:
                    return BaseRunningType.Appeal;
                case RunType.FanInterference:
                    return BaseRunningType.Interference;

                case RunType.Pickoff1B:
                case RunType.Pickoff2B:
                case RunType.Pickoff3B:
                    return BaseRunningType.PickOff;

                case RunType.Unknown:
                case RunType.Undefined:
                case RunType.None:
                case RunType.NoPlay:
                    return BaseRunningType.None;

                case RunType.PickoffCaughtStealingSecond:
                case RunType.PickoffCaughtStealingThird:
                case RunType.PickoffCaughtStealingHome:
                    return BaseRunningType.PickedOffStealing;

                case RunType.StolenBaseError2B:
                case RunType.StolenBaseError3B:
                case RunType.StolenBaseErrorHome:
                    return BaseRunningType.StolenBaseError;

                case RunType.AdvanceOnThrowSecond:
                case RunType.AdvanceOnThrowThird:
                case RunType.AdvanceOnThrowHome:
                    return BaseRunningType.AdvanceOnTheThrow;

                case RunType.PassedBall:
                    return BaseRunningType.PassedBall;
                case RunType.PinchRunner:
                    return BaseRunningType.Substitution;
                case RunType.CatcherInterference:
                    return BaseRunningType.CatcherInterference;
                case RunType.Obstruction:
                    return BaseRunningType.Obstruction;

                case RunType.StolenBase2B:
                case RunType.StolenBase3B:
                case RunType.StolenBaseHome:
                    return BaseRunningType.StolenBase;

                case RunType.PickoffErrorFirst:
                case RunType.PickoffErrorSecond:
                case RunType.PickoffErrorThird:
                    return BaseRunningType.PickOffError;

                case RunType.DefensiveIndifference:
                    return BaseRunningType.DefensiveIndifference;
                case RunType.Balk:
                    return BaseRunningType.Balk;
                case RunType.Single:
                    return BaseRunningType.Single;
                case RunType.Ejection:
                    return BaseRunningType.Ejection;
                case RunType.DeadBall:
                    return BaseRunningType.Dead;

                case RunType.Advance:
                case RunType.AdvanceOnHit:
                    return BaseRunningType.Advance;

                case RunType.FieldersChoice:
                case RunType.ReachedOnError:
                case RunType.DroppedThirdStrike:
                case RunType.BatterReached:
                    return batter ? BaseRunningType.Advance : BaseRunningType.None;

                case RunType.Strikeout:
                case RunType.StrikeoutLooking:
                case RunType.Groundout:
                case RunType.Flyout:
                case RunType.Lineout:
                case RunType.Popout:
                case RunType.FoulOut:
                case RunType.BuntOut:
                case RunType.SacrificeBunt:
                case RunType.SacrificeFly:
                case RunType.InfieldFly:
                case RunType.BatterInterference:
                    return batter ? BaseRunningType.RunnerOut : BaseRunningType.None;

                case RunType.RunnerOut:
                case RunType.Forceout:
                case RunType.TagOut:
                case RunType.DoublePlay:
                case RunType.TriplePlay:
                case RunType.RunnerOutOfLane:
                case RunType.RunnerInterference:
                case RunType.OutAtSecond:
                case RunType.OutAtThird:
                case RunType.OutAtHome:
                case RunType.OutOnThrow:
                case RunType.PassedRunnerOut:
                    return BaseRunningType.RunnerOut;

                case RunType.RunnerOutOnBatterPlay:
                    return batter ? BaseRunningType.None : BaseRunningType.RunnerOut;

                default:
                    return BaseRunningType.None;
            }
        }

        /// <summary>
        /// Maps a run kind to a base running type. For example, Earned and Unearned both give
        /// Advance and EarnedPartial gives RunnerOut; any kind not listed gives None.
        /// </summary>
        private static BaseRunningType ConvertBaseRunningType(RunKind runKind)
        {
            switch (runKind)
            {
                case RunKind.Earned:
                case RunKind.Unearned:
                    return BaseRunningType.Advance;
                case RunKind.EarnedPartial:
                    return BaseRunningType.RunnerOut;
                case RunKind.Unearned3OPlay:
                    return BaseRunningType.OtherNonBipSafe;
                case RunKind.UnearnedProduced:
                    return BaseRunningType.StolenBase;
                case RunKind.CompletedInTeamErased:
                    return BaseRunningType.CaughtStealing;
                default:
                    return BaseRunningType.None;
            }
        }

        /// <summary>
        /// Maps a completed at-bat result to the batter's base running type. Hits and awarded bases
        /// keep their own type, reach-on-fielding results give Advance, listed outs give RunnerOut,
        /// and anything else gives None.
        /// </summary>
        protected static BaseRunningType ConvertBaseRunningType(AtBatResult value)
        {
            switch (value)
            {
                case AtBatResult.HomeRun:
                    return BaseRunningType.HomeRun;
                case AtBatResult.Walk:
                    return BaseRunningType.Walk;
                case AtBatResult.HitByPitch:
                    return BaseRunningType.HitByPitch;
                case AtBatResult.Triple:
                    return BaseRunningType.Triple;
                case AtBatResult.Double:
                    return BaseRunningType.Double;
                case AtBatResult.CatcherInterference:
                    return BaseRunningType.CatcherInterference;
                case AtBatResult.Single:
                    return BaseRunningType.Single;

                case AtBatResult.FieldersChoice:
                case AtBatResult.ReachedOnError:
                case AtBatResult.DroppedThirdStrike:
                case AtBatResult.FieldersChoiceError:
                case AtBatResult.FieldError:
                case AtBatResult.ErrorThrow:
                case AtBatResult.FieldersChoiceThrowingError:
                    return BaseRunningType.Advance;

                case AtBatResult.Strikeout:
                case AtBatResult.StrikeoutLooking:
                case AtBatResult.Groundout:
                case AtBatResult.Flyout:
                case AtBatResult.Lineout:
                case AtBatResult.Popout:
                case AtBatResult.FoulOut:
                case AtBatResult.DoublePlay:
                case AtBatResult.TriplePlay:
                case AtBatResult.SacrificeBunt:
                case AtBatResult.SacrificeFly:
                case AtBatResult.InfieldFlyRule:
                case AtBatResult.BuntGroundout:
                case AtBatResult.BuntPopout:
                case AtBatResult.BuntLineout:
                case AtBatResult.Forceout:
                case AtBatResult.GroundedIntoDoublePlay:
                case AtBatResult.LinedIntoDoublePlay:
                case AtBatResult.FlyBallIntoDoublePlay:
                case AtBatResult.BatterInterference:
                case AtBatResult.RunnerInterference:
                case AtBatResult.SacrificeFlyDoublePlay:
                case AtBatResult.SacrificeBuntDoublePlay:
                case AtBatResult.FieldersChoiceOut:
                    return BaseRunningType.RunnerOut;

                default:
                    return BaseRunningType.None;
            }
        }

        /// <summary>
        /// Combines three opinions. The run-type mapping leads, and the at-bat-result and run-kind
        /// mappings may override it only by taking the opposite side. If the run type reads as an
        /// advance, a result-based out wins, then a kind-based out. If it reads as an out, a
        /// result-based advance wins, then a kind-based advance. Otherwise the kind-based value is
        /// used as is.
        /// </summary>
        protected BaseRunningType ConvertBaseRunningType(RunType runType, RunKind runKind, AtBatResult atBatType,
            bool batter, bool hasRunEndBase, bool? runnerOnEndBase = null)
        {
            // The batter flag passed here is whether the at-bat has any result, not whether this
            // runner is the batter.
            var atBatRunningBasedOnCommType = ConvertBaseRunningType(runType, atBatType != AtBatResult.None);
            var atBatRunningBasedOnKind = ConvertBaseRunningType(runKind);

            // The result-based opinion exists only for the batter on the TLBB dataset; elsewhere
            // it is None and cannot override.
            var atBatBasedOnResult = batter && DataSource == DataSourceType.TLBBDataset
                ? ConvertBaseRunningType(atBatType)
                : BaseRunningType.None;

            BaseRunningType atBatRunning;
            if (atBatRunningBasedOnCommType.IsAdvance())
            {
                if (atBatBasedOnResult.IsOut())
                {
                    atBatRunning = atBatBasedOnResult;
                }
                else if (atBatRunningBasedOnKind.IsOut())
                {
                    atBatRunning = atBatRunningBasedOnKind;
                }
                else
                {
                    atBatRunning = atBatRunningBasedOnCommType;
                }
            }
            else if (atBatRunningBasedOnCommType.IsOut())
            {
                if (atBatBasedOnResult.IsAdvance())
                {
                    atBatRunning = atBatBasedOnResult;
                }
                else if (atBatRunningBasedOnKind.IsAdvance())
                {
                    atBatRunning = atBatRunningBasedOnKind;
                }
                else
                {
                    atBatRunning = atBatRunningBasedOnCommType;
                }
            }
            else
            {
                atBatRunning = atBatRunningBasedOnKind;
            }

            // When no mapping gave an answer, the end location decides. Example: all three give
            // None and the run ended at OutfieldGround, so the result is Advance; with any other
            // end location it is RunnerOut.
            if (atBatRunning == BaseRunningType.None)
            {
                if (hasRunEndBase) atBatRunning = BaseRunningType.Advance;
                else atBatRunning = BaseRunningType.RunnerOut;
            }

           
            // A callback answer of true turns any result that IsAdvance rejects into Advance;
            // false or null leaves it unchanged.
            if (!atBatRunning.IsAdvance() && runnerOnEndBase == true)
            {
                atBatRunning = BaseRunningType.Advance;
            }

            return atBatRunning;
        }

        /// <summary>
        /// Adds at most one batter base running per pitch, starting at base 0. It does nothing when
        /// one already exists or when the at-bat result maps to None.
        /// </summary>
        private void BuildBatterBaseRunning(Pitch pitch, int batterEndBase)
        {
            if (pitch.BaseRunnings.Any(br => br.IsBatter)) return;
            var ascResult = ConvertBaseRunningType(pitch.AtBat.Result);
            if (ascResult == BaseRunningType.None) return;

            // An end base of 0 means the caller did not know it; it is then taken from the at-bat
            // result, and 1 is used when that gives no value.
            if (batterEndBase == 0)
            {
                batterEndBase = pitch.AtBat.Result.GetBatterEndBase().GetValueOrDefault(1);
            }
            pitch.AddBaseRunning(pitch.BatterShift, 0, batterEndBase, ascResult);
        }

        /// <summary>
        /// Wraps BuildBatterBaseRunning so a failure is reported against the pitch's game, with the
        /// pitch attached as data, instead of propagating. False tells the caller the batter base
        /// running was not added.
        /// </summary>
        protected bool TryToBuildBatterBaseRunning(Pitch pitch, int batterEndBase)
        {
            try
            {
                BuildBatterBaseRunning(pitch, batterEndBase);
                return true;
            }
            catch (Exception error)
            {
                // Goes through the two-exception cap, so later failures in the same game are
                // counted but not stored.
                ReportError(pitch.AtBat.InningHalf.Inning.Game, "Failed to build at bat base runnings.", error, pitch);
                return false;
            }
        }

        [Obsolete("TODO: Find a better way to distinguish DESI from TL games ...")]
        protected bool HasImplicitPickOffAttempts(Game game)
        {
            switch (DataSource)
            {
                case DataSourceType.TLBBDataset:
                case DataSourceType.TLLegacy:
                case DataSourceType.TLJSONData:
                case DataSourceType.TLGameDayData:
                case DataSourceType.DESIData:
                case DataSourceType.DESI:
                case DataSourceType.DESILegacy:
                case DataSourceType.JSON:
                case DataSourceType.ProxyTicketsAndDESI:
                    return true;
                case DataSourceType.MLBPitchAndPlay:
                    // For this source the answer depends on the game: a game with a log date, or
                    // with a season year at or above the one shown, counts as implicit. A game
                    // with neither counts as explicit.
                    return game.LogDate.HasValue || game.Season.Year >= 2018;
                // The sources the game events builder reads (see IsGameEventToProcess) log each
                // pick-off attempt as its own event; the game chooser's sources read the Pelberia events.
                case DataSourceType.Schedule:
                case DataSourceType.Teams:
                case DataSourceType.Pelberia:
                case DataSourceType.Mlb:
                case DataSourceType.Team:
                    return false;
                default:
                    throw new NotSupportedException<DataSourceType>(DataSource);
            }
        }

        /// <summary>
        /// Returns two independent delegates that map a pitch event's Px and Pz, with its
        /// strike-zone top and bottom, through CoordinatesHelper.Pitch.FromMLB.
        /// </summary>
        public static void BuildPitchPositionFunctions(out Func<PitchEvent, double> getX, out Func<PitchEvent, double> getY)
        {
            // Each delegate runs the full conversion and discards one output, so reading both X
            // and Y converts twice.
            getX = (p) =>
            {
                double px, py;
                CoordinatesHelper.Pitch.FromMLB(p.Px, p.Pz, p.SzTop, p.SzBot, out px, out py);
                return px;
            };

            getY = (p) =>
            {
                double px, py;
                CoordinatesHelper.Pitch.FromMLB(p.Px, p.Pz, p.SzTop, p.SzBot, out px, out py);
                return py;
            };
        }
    }
}
