/*
 * Derives pitching and plate-appearance statistics from a flat sequence of pitch events spanning
 * several games. Per-pitch counts look at every event, while at-bat figures keep only events
 * flagged as the last pitch of their at-bat, so each at-bat is counted once. The integer-parameter
 * overloads hold the formulas, and the sequence overloads gather their inputs by enumerating the
 * sequence once per statistic. Ratios go through SafeDiv or SafeDivNoRound, which return 0 for a
 * zero divisor instead of dividing.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.UIModel
{
    public static class PitchStats
    {
        /// <summary>
        /// Counts how many distinct games the pitches come from, keying each event by the Id of the
        /// game reached through its at-bat, half-inning and inning.
        /// </summary>
        public static int Games(IEnumerable<IMultiGameAtBatEvent> pitches) => Helpers.Count(pitches.DistinctBy(p => p.AtBat.InningHalf.Inning.Game.Id));
        public static int TP(IEnumerable<IMultiGameAtBatEvent> pitches) => Helpers.Count(pitches);
        /// <summary>
        /// BF and PA give the same number: one per at-bat, found by counting only each at-bat's
        /// final pitch.
        /// </summary>
        public static int BF(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat);
        public static int PA(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat);
        /// <summary>
        /// Counts only finished at-bats whose result is neither None nor Unknown. AB then takes this
        /// count as its base.
        /// </summary>
        public static int AtBatsCount(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result != AtBatResult.None && p.AtBat.Result != AtBatResult.Unknown);
        public static IEnumerable<IMultiGameAtBatEvent> AtBats(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Where(p => p.IsLastPitchInAtBat);
        /// <summary>
        /// Groups at-bat results where the batter reached base; Safe below counts finished at-bats
        /// whose result is in this set.
        /// </summary>
        public static bool IsSafe(AtBatResult abResult) => abResult == AtBatResult.Single || abResult == AtBatResult.HomeRun || abResult == AtBatResult.Triple || abResult == AtBatResult.FieldError || abResult == AtBatResult.DoublePlay || abResult == AtBatResult.StrikeoutSafeWildPitch || abResult == AtBatResult.StrikeoutSafePassedBall
                || abResult == AtBatResult.CatcherInterference || abResult == AtBatResult.FieldersChoice || abResult == AtBatResult.Double;
        /// <summary>
        /// Groups results that end in an out; Out below counts finished at-bats whose result is in
        /// this set.
        /// </summary>
        public static bool IsOut(AtBatResult abResult) => abResult == AtBatResult.Groundout || abResult == AtBatResult.Flyout || abResult == AtBatResult.Popout || abResult == AtBatResult.FoulOut
              || abResult == AtBatResult.BatterInterference || abResult == AtBatResult.OtherOut || abResult == AtBatResult.Forceout || abResult == AtBatResult.TriplePlay || abResult == AtBatResult.BuntOut || abResult == AtBatResult.CaughtStealing
              || abResult == AtBatResult.SacrificeFly || abResult == AtBatResult.SacrificeBunt || abResult == AtBatResult.Shault || abResult == AtBatResult.PickedOff
              || abResult == AtBatResult.Balk || abResult == AtBatResult.PassedBall || abResult == AtBatResult.WildPitch || abResult == AtBatResult.InfieldFlyRule || abResult == AtBatResult.RunnerOutAdvanceOnWildPitch || abResult == AtBatResult.Lineout
              || abResult == AtBatResult.RunnerOut || abResult == AtBatResult.StrikeoutDoublePlay || abResult == AtBatResult.GroundedIntoDoublePlay;
        /// <summary>
        /// A ball in play needs both conditions, so a hit-into-play result on an earlier pitch of
        /// the at-bat does not count.
        /// </summary>
        public static bool IsBIP(IMultiGameAtBatEvent atBatEvent) => atBatEvent.IsLastPitchInAtBat && atBatEvent.Result is PitchResult.HitIntoPlay or PitchResult.HitIntoPlayOnPitchout;

        /// <summary>
        /// Rounds the quotient to three decimals; a zero divisor yields 0 rather than infinity or
        /// NaN.
        /// </summary>
        private static double SafeDiv(int number, int div) => div != 0 ? Round((double)number / div) : 0;
        /// <summary>
        /// Same zero guard without rounding, so PCT can scale to percent before it rounds.
        /// </summary>
        private static double SafeDivNoRound(int number, int div) => div != 0 ? (double)number / div : 0;

        private static double Round(double d)
        {
            // Rounds to three decimals using Math.Round's default midpoint-to-even mode.
            return System.Math.Round(d, 3);
        }

        public static class BoxScore
        {
            public static int Ball(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.Result.IsBall());
            /// <summary>
            /// Counts every pitch whose result is not a ball, so any non-ball result lands here.
            /// </summary>
            public static int Strike(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => !p.Result.IsBall());
            public static int Swing(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.Result.IsSwing());
            public static int Miss(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.Result.IsStrikeSwing());
            /// <summary>
            /// Negative zones are not InZone, so a swing at such a pitch also counts as a chase.
            /// </summary>
            public static int Chase(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.Result.IsSwing() && !InZone(p));
            /// <summary>
            /// Example: count 7 and total 20 give 0.35, times 100, so 35.0; a total of 0 gives 0.
            /// </summary>
            public static double PCT(int count, int totalCount) => Round(SafeDivNoRound(count, totalCount) * 100);
            /// <summary>
            /// Zones 0 through 9 inclusive are in the zone; NotInZone takes only values above 9, so
            /// a negative zone passes neither test.
            /// </summary>
            internal static bool InZone(IMultiGameAtBatEvent atBatEvent) => atBatEvent.Zone >= 0 && atBatEvent.Zone <= 9;
            public static bool NotInZone(IMultiGameAtBatEvent atBatEvent) => atBatEvent.Zone > 9;
        }

        public static class PAStats
        {
            public static int BB(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.Walk);
            public static int IBB(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.IntentionalWalk);
            public static int SAC(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && (p.AtBat.Result == AtBatResult.SacrificeFly || p.AtBat.Result == AtBatResult.SacrificeBunt || p.AtBat.Result == AtBatResult.Shault || p.AtBat.Result == AtBatResult.InfieldFlyRule));
            public static int HBP(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.HitByPitch);
            /// <summary>
            /// Example: 10 counted at-bats with 2 walks, 0 intentional walks, 1 sacrifice and 1
            /// hit-by-pitch give 10 - 4 = 6.
            /// </summary>
            public static int AB(int atbatsCount, int bb, int ibb, int sac, int hbp) => atbatsCount - (bb + ibb + sac + hbp);
            /// <summary>
            /// AtBatsCount leaves out None and Unknown results, and the subtracted counts only
            /// match specific results, so the difference is taken over finished at-bats with real
            /// outcomes.
            /// </summary>
            public static int AB(IEnumerable<IMultiGameAtBatEvent> pitches) => AB(PitchStats.AtBatsCount(pitches), BB(pitches), IBB(pitches), SAC(pitches), HBP(pitches));
            public static int BIP(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(IsBIP);

            /// <summary>
            /// Adds the runs batted in of each finished at-bat that drove in at least one run.
            /// </summary>
            public static int RBI(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Where(p => p.IsLastPitchInAtBat && p.AtBat.RunsBattedIn > 0).Sum(p => p.AtBat.RunsBattedIn);
            /// <summary>
            /// Returns the RBI total.
            /// </summary>
            public static int R(IEnumerable<IMultiGameAtBatEvent> pitches) => RBI(pitches);

            public static int HR(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result.IsHomeRun());
            public static int Single(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.Single);
            public static int Double(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result.IsDouble());
            public static int Triple(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.Triple);
            public static int Safe(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && IsSafe(p.AtBat.Result));
            public static int Out(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && IsOut(p.AtBat.Result));
            public static int H(int single, int doubles, int triple, int hr) => hr + single + doubles + triple;
            public static int H(IEnumerable<IMultiGameAtBatEvent> pitches) => H(Single(pitches), Double(pitches), Triple(pitches), HR(pitches));
            public static int ROE(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.FieldError);
            public static int SO(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && (p.AtBat.Result == AtBatResult.Strikeout || p.AtBat.Result == AtBatResult.WKStrikeout));
            public static int K(IEnumerable<IMultiGameAtBatEvent> pitches) => SO(pitches);
            public static int SH(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.SacrificeBunt);
            public static int SF(IEnumerable<IMultiGameAtBatEvent> pitches) => pitches.Count(p => p.IsLastPitchInAtBat && p.AtBat.Result == AtBatResult.SacrificeFly);

            /// <summary>
            /// Uses ab &gt; 0 rather than SafeDiv, so a zero or negative AB yields 0; example h 3,
            /// ab 10 gives 0.3.
            /// </summary>
            public static double AVG(int h, int ab) => ab > 0 ? Round((double)h / ab) : 0;
            public static double AVG(IEnumerable<IMultiGameAtBatEvent> pitches) => AVG(H(pitches), AB(pitches));

            /// <summary>
            /// Example: h 3, ab 10, bb 1, ibb 0, hbp 1, sf 1 gives 5 / 13 = 0.3846, rounded to
            /// 0.385.
            /// </summary>
            public static double OBP(int h, int ab, int bb, int ibb, int hbp, int sf) => SafeDiv(h + bb + ibb + hbp, ab + bb + ibb + hbp + sf);
            public static double OBP(IEnumerable<IMultiGameAtBatEvent> pitches) => OBP(H(pitches), AB(pitches), BB(pitches), IBB(pitches), HBP(pitches), SF(pitches));

            /// <summary>
            /// Weights hits by bases: 2 singles, 1 double and 1 home run over ab 10 give (2 + 2 +
            /// 4) / 10 = 0.8.
            /// </summary>
            public static double SLG(int ab, int single, int doubles, int triple, int hr) => SafeDiv(single + doubles * 2 + triple * 3 + hr * 4, ab);
            public static double SLG(IEnumerable<IMultiGameAtBatEvent> pitches) => SLG(AB(pitches), Single(pitches), Double(pitches), Triple(pitches), HR(pitches));

            /// <summary>
            /// Both inputs are rounded again before adding, and the sum is rounded, which trims
            /// floating-point drift; 0.385 + 0.8 gives 1.185.
            /// </summary>
            public static double OPS(double obp, double slg) => Round(Round(obp) + Round(slg));
            /// <summary>
            /// Enumerates the pitch sequence many times, because OBP and SLG each gather their
            /// counts separately.
            /// </summary>
            public static double OPS(IEnumerable<IMultiGameAtBatEvent> pitches) => OPS(OBP(pitches), SLG(pitches));
        }

    }
}
