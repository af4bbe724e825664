/*
 * Classifies at-bat outcomes for the basic stats report and declares the enums its rows are keyed
 * on. NonBipResultGetCategory and BipResultGetCategory turn a result into an integer group. The
 * second uses IsSafe and IsOut to place individual balls in play before it looks at the aggregate
 * rows that IsBipResultCategory recognizes. NonBipResult and BuntBipType take some of their
 * numbers from BipResult members, so reordering BipResult changes them too. All methods are static
 * and keep no state.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel.BasicStats
{
    public class BasicStatsReportRows
    {   
        /// <summary>
        /// Groups non-ball-in-play results: Overall is 0 and Strikeout 1. Walk, IntentionalWalk,
        /// HitByPitch and Unknown are 2, and the combined Interference value is 3. The single
        /// interference kinds, StrikeoutDoublePlay, BatterOutOfBox and None have no case and fall
        /// through to -1.
        /// </summary>
        public static int NonBipResultGetCategory(NonBipResult value)
        {
            switch (value)
            {
                case NonBipResult.Overall: return 0;
                case NonBipResult.Unknown: 
                case NonBipResult.HitByPitch: return 2;
                case NonBipResult.Strikeout: return 1;
                case NonBipResult.IntentionalWalk: 
                case NonBipResult.Walk: return 2;
                case NonBipResult.Interference: return 3;
            }

            return -1;
        }

        /// <summary>
        /// True only for the four aggregate rows Overall, BipSafe, BipOut and Out; every concrete
        /// result, such as HomeRun or Groundout, gives false.
        /// </summary>
        public static bool IsBipResultCategory(BipResult value)
        {
            switch (value)
            {
                case BipResult.Overall:
                case BipResult.BipSafe:
                case BipResult.BipOut:
                case BipResult.Out:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Individual results are tested first, so HomeRun gives 1000 and Groundout gives 100. The
        /// aggregates are in neither list and reach the switch: BipSafe 1001 and Overall 2000 sit
        /// above the safe group, while Out 101 and BipOut 102 sit just above the out group.
        /// </summary>
        public static int BipResultGetCategory(BipResult value)
        {
            if (IsSafe(value)) return 1000;
            if (IsOut(value)) return 100;

            switch (value)
            {
                case BipResult.Overall: return 2000;
                case BipResult.BipSafe: return 1001;
                case BipResult.BipOut: return 102;
                case BipResult.Out: return 101;
            }

            // Anything left, such as None, Unknown, Forceout, RunnerOut or Strikeout, gets 0.
            return 0;
        }

        /// <summary>
        /// Seven results count as safe: the hits plus FieldersChoice and FieldError.
        /// </summary>
        public static bool IsSafe(BipResult abResult)
        {
            switch (abResult)
            {
                case BipResult.HomeRun:
                case BipResult.Single:
                case BipResult.Double:
                case BipResult.FieldersChoice:
                case BipResult.FieldError:
                case BipResult.GroundRuleDouble:
                case BipResult.Triple:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Outs on a ball in play, including DoublePlay, TriplePlay, their named variants and both
        /// sacrifices. Forceout, RunnerOut and StrikeoutDoublePlay are not listed and return false.
        /// </summary>
        public static bool IsOut(BipResult abResult)
        {
            switch (abResult)
            {
                case BipResult.Groundout:
                case BipResult.Flyout:
                case BipResult.Popout:
                case BipResult.BuntGroundout:
                case BipResult.BuntPopout:
                case BipResult.FieldersChoiceOut:
                case BipResult.Lineout:
                case BipResult.BuntLineout:
                case BipResult.DoublePlay:
                case BipResult.TriplePlay:
                case BipResult.SacrificeBunt:
                case BipResult.SacrificeFly:
                case BipResult.BuntGroundedIntoDoublePlay:
                case BipResult.BuntPopupIntoDoublePlay:
                case BipResult.FlyBallIntoDoublePlay:
                case BipResult.GroundedIntoDoublePlay:
                case BipResult.GroundedIntoTriplePlay:
                case BipResult.LinedIntoDoublePlay:
                case BipResult.LinedIntoTriplePlay:
                case BipResult.PoppedIntoDoublePlay:
                case BipResult.SacrificeBuntDoublePlay:
                case BipResult.SacrificeFlyDoublePlay:
                case BipResult.BuntLinedIntoDoublePlay:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Members after None take implicit consecutive numbers, from Unknown 1 up to
        /// BuntLinedIntoDoublePlay 41 (Strikeout 36, Walk 40). NonBipResult and BuntBipType copy
        /// some of these, so inserting a member mid-list renumbers those copies as well.
        /// </summary>
        public enum BipResult
        {
            Overall = -1,
            None = 0,
            Unknown,
            BatterInterference,
            BuntGroundedIntoDoublePlay,
            BuntGroundout,
            BuntLineout,
            BuntPopout,
            BuntPopupIntoDoublePlay,
            CatcherInterference,
            Double,
            DoublePlay,
            FanInterference,
            FieldersChoice,
            FieldersChoiceOut,
            FieldError,
            FlyBallIntoDoublePlay,
            Flyout,
            Forceout,
            GroundedIntoDoublePlay,
            GroundedIntoTriplePlay,
            Groundout,
            GroundRuleDouble,
            HitByPitch,
            HomeRun,
            IntentionalWalk,
            LinedIntoDoublePlay,
            LinedIntoTriplePlay,
            Lineout,
            Popout,
            PoppedIntoDoublePlay,
            RunnerOut,
            SacrificeBunt,
            SacrificeBuntDoublePlay,
            SacrificeFly,
            SacrificeFlyDoublePlay,
            Single,
            Strikeout,
            StrikeoutDoublePlay,
            Triple,
            TriplePlay,
            Walk,
            BuntLinedIntoDoublePlay,

            // Custom values
            BipSafe = 1000,
            /// <summary>
            /// BipOut is 10001, so Out, InPlayBasicStats and InPlaySpraychart follow as 10002 to
            /// 10004. BipSafe stays at 1000, clear of the 1 to 41 range.
            /// </summary>
            BipOut = 10001,
            Out,

            // Named by the baseball app's converters (087).
            InPlayBasicStats,
            InPlaySpraychart,
        }

        /// <summary>
        /// FlyBall 7, GroundBall 8, LineDrive 9, Popup 10 and Flare 11 are the same numbers
        /// ThrowingRowGeneraL gives these ball types. The bunt variants count on from Bunt as 10001
        /// to 10006.
        /// </summary>
        public enum BipType
        {
            Overall = -1,
            None = 0,
            Unknown,
            FlyBall = 7,
            GroundBall = 8,
            LineDrive = 9,
            Popup = 10,
            Flare = 11,
            Bunt = 10000,

            // Named by the baseball app's converters (087).
            BuntHomeRun,
            BuntTriple,
            DoubleBunt,
            FlyBallBunt,
            SingleBunt,
            TrashBunt,
        }

        /// <summary>
        /// Bunt takes the implicit value 2. The four bunt ball types 3 to 6 match
        /// ThrowingRowGeneraL.AllBunts, and the sacrifice entries equal the BipResult numbers 31
        /// and 32. InPlayBasicStats follows BuntSacrifice as 10001.
        /// </summary>
        public enum BuntBipType
        {
            Overall = -1,
            None = 0,
            Unknown,
            Bunt,                           
            BuntFlyBall             = 3,
            BuntGroundBall          = 4,
            BuntLineDrive           = 5,
            BuntPopup               = 6,
            SacrificeBunt               = BipResult.SacrificeBunt,
            SacrificeBuntDoublePlay     = BipResult.SacrificeBuntDoublePlay,

            // Custom values
            BuntSacrifice = 10000,

            // Named by the baseball app's converters (087).
            InPlayBasicStats,
        }

        /// <summary>
        /// Implicitly numbered from 0, so Pitches is 0 and BatterReport is 7; inserting a member
        /// shifts every later one.
        /// </summary>
        public enum DistributionTable
        {
            Pitches,
            PitchType, 
            PitchResult, 
            BipType, 
            BuntBipType, 
            BipResult, 
            NonBipResult,

            // Named by the baseball app's converters (087).
            BatterReport,
        }

        /// <summary>
        /// Members tied to BipResult reuse its numbers (Strikeout 36, Walk 40, HitByPitch 22), so
        /// one integer means the same outcome in both enums. BatterOutOfBox at 50 lies above the
        /// last BipResult value, 41. Interference at 10000 is the combined row that
        /// NonBipResultGetCategory puts in group 3.
        /// </summary>
        public enum NonBipResult
        {
            Overall = -1,
            None = 0,
            Unknown,
            BatterInterference  = BipResult.BatterInterference,
            CatcherInterference = BipResult.CatcherInterference,
            FanInterference     = BipResult.FanInterference,

            Strikeout = BipResult.Strikeout,
            Walk = BipResult.Walk,
            IntentionalWalk = BipResult.IntentionalWalk,
            HitByPitch = BipResult.HitByPitch,
            StrikeoutDoublePlay = BipResult.StrikeoutDoublePlay,
            BatterOutOfBox = 50,

            // Custom values
            Interference = 10000,
        }

        /// <summary>
        /// Numbered implicitly from Ball 1 to Unknown 9, so Unknown is last here, unlike the other
        /// enums where it is 1.
        /// </summary>
        public enum PitchResult
        {
            Overall = -1,
            None = 0,
            Ball,
            Foul,
            Bip,
            StrikeTaken,
            StrikeSwinging,
            AutoBall,
            AutoStrike,
            IllegalPitch,
            Unknown,
        }

        /// <summary>
        /// CheckSwing takes 27, the number after Sweeper.
        /// </summary>
        public enum PitchTypeBS
        {
            Overall = -1,
            None = 0,
            Unknown,
            Changeup = 2,
            Curveball = 3,
            Cutter = 4,
            Eephus = 5,
            Fastball = 6,
            Forkball = 7,
            FastballFourSeam = 8,
            KnuckleCurve = 9,
            Knuckleball = 10,
            Screwball = 11,
            Sinker = 12,
            Slider = 13,
            Splitter = 14,
            FastballTwoSeam = 15,
            AutomaticBall = 16,
            IntentionalBall = 17,
            Pitchout = 18,
            Gyroball = 19,
            Riseball = 20,
            DropBall = 21,
            BackdoorCurve = 22,
            DropCurve = 23,
            OffSpeed = 24,
            Slurve = 25,
            Sweeper = 26,

            // Named by the baseball app's converters (087).
            CheckSwing,
         }
    }
}
