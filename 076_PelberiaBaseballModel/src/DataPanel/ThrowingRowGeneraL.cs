/*
 * Declares the selector enums for throwing report rows and extension methods that give some of
 * them a sort position. ThrowingRow picks the report section. The sub-row enums (ThrowTypeRow,
 * ThrowPositionRow, AsCutoffRow with AsCutoffYesRow, ThrowAccuracyRow with OffTargetRow) refine
 * it, and BipType and AllBuntAndFlyBalls narrow it by ball type. Every enum that has a None gives
 * it -1, leaving 0 to real values such as OVERALL or CannotIdentify. The GetTypeSortIndex
 * overloads map values to small integers that do not follow the enum numbers.
 */
namespace Pelberia.Baseball.Model.DataPanel
{
    public class ThrowingRowGeneraL
    {
        /// <summary>
        /// The numbers jump (2, 17, 28, 31), so code that stores or compares these should go by
        /// name and not assume a contiguous range.
        /// </summary>
        public enum ThrowingRow
        {
            None = -1,
            OVERALL = 0,
            THROWNOUTBYFIELDER = 1,
            THROWTYPE = 2,
            THROWTOPOSITION = 17,
            ASCUTOFF = 28,
            THROWACCURACY = 31,
        }

        /// <summary>
        /// Union of AllFlyBalls and AllBunts with the same numbers, so a value cast between these
        /// enums keeps its meaning. FlyBall, LineDrive, PopUp and Flare also equal the
        /// BasicStatsReportRows.BipType numbers 7, 9, 10 and 11.
        /// </summary>
        public enum AllBuntAndFlyBalls
        {
            None = -1,
            LineDrive = 9,
            FlyBallPlusFlare = 10001,
            FlyBall = 7,
            Flare = 11,
            PopUp = 10,
            BuntGroundBall = 4,
            BuntLineDrive = 5,
            BuntFlyBall = 3,
            BuntPopUp = 6,
        }

        public enum AllBunts
        {
            None = -1,
            BuntGroundBall = 4,
            BuntLineDrive = 5,
            BuntFlyBall = 3,
            BuntPopUp = 6,
        }

        public enum AllFlyBalls
        {
            None = -1,
            LineDrive = 9,
            FlyBallPlusFlare = 10001,
            FlyBall = 7,
            Flare = 11,
            PopUp = 10,
        }

        public enum AsCutoffRow
        {
            None = -1,
            No,
            Yes,
        }

        public enum AsCutoffYesRow
        {
            None = -1,
            CannotIdentify = 0,
            NearMound = 1,
            NearHomePlate = 2,
            NearFirstBase = 3,
            NearSecondBase = 4,
            NearThirdBase = 5,
            NearLeftField = 6,
            NearCenterField = 7,
            NearRightField = 8
        }

        /// <summary>
        /// GroundBall equals the BasicStatsReportRows.BipType number 8; the aggregates sit at
        /// 10000, 20000 and 30000, far above any single ball type.
        /// </summary>
        public enum BipType
        {
            None = -1,
            GroundBall = 8,
            AllFlyBalls = 10000,
            AllBunts = 20000,

            // Throws by a fielder who made the out alone (named by the throwing reports, 075).
            Unassisted = 30000
        }

        public enum DefensePosition
        {
            CannotIdentify = 0,
            Pitcher = 1,
            Catcher = 2,
            FirstBaseman = 3,
            SecondBaseman = 4,
            ThirdBaseman = 5,
            Shortstop = 6,
            LeftFielder = 7,
            CenterFielder = 8,
            RightFielder = 9
        }

        /// <summary>
        /// Values 1 to 8 line up with the Near entries of AsCutoffYesRow (SecondBase 4 and
        /// NearSecondBase 4). ShortStop 9 has no AsCutoffYesRow counterpart.
        /// </summary>
        public enum Location
        {
            CannotIdentify = 0,
            Mound = 1,
            HomePlate = 2,
            FirstBase = 3,
            SecondBase = 4,
            ThirdBase = 5,
            LeftField = 6,
            CenterField = 7,
            RightFielder = 8,
            ShortStop = 9,
        }

        public enum OffTargetRow
        {
            None = -1,
            Left = 1,
            Right = 2,
            High = 3,
            Low = 4,
            NotOnTarget = 5
        }

        /// <summary>
        /// Numbered differently from ThrowAccuracyRow and OffTargetRow. WideLeft 3, WideRight 4,
        /// High 5, Low 6 and NotOnTarget 7 are the OffTargetRow values 1 to 5 plus 2, so a plain
        /// cast does not convert between them.
        /// </summary>
        public enum ThrowAccuracyApi
        {
            Unknown = 0,
            NoThrow = 1,
            OnTarget = 2,
            WideLeft = 3,
            WideRight = 4,
            High = 5,
            Low = 6,
            NotOnTarget = 7
        }

        public enum ThrowAccuracyRow
        {
            None = -1,
            OnTarget = 1,
            OffTarget = 2
        }

        public enum ThrowPositionRow
        {
            None = -1,
            CannotIdentify = 0,
            Pitcher = 1,
            Catcher = 2,
            FirstBaseman = 3,
            SecondBaseman = 4,
            ThirdBaseman = 5,
            Shortstop = 6,
            LeftFielder = 7,
            CenterFielder = 8,
            RightFielder = 9
        }

        public enum ThrowTypeRow
        {
            None = -1,
            Set = 1,
            OnTheRun = 2,
            UnderhandToss = 5,
            DpPivot = 6,
            JumpOrOffBalance = 12,
            FromTheGround = 13
        }
    }

    public static class ThrowingRowExtensions
    {
        /// <summary>
        /// Gives a fixed order that does not follow the enum numbers: fly ball kinds first
        /// (LineDrive 0 to PopUp 4), then the bunts 5 to 8. Any other value lands past them; None,
        /// -1, gives 20000.
        /// </summary>
        public static int GetTypeSortIndex(this ThrowingRowGeneraL.AllBuntAndFlyBalls value)
        {
            switch (value)
            {
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.LineDrive:
                    return 0;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.FlyBallPlusFlare:
                    return 1;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.FlyBall:
                    return 2;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.Flare:
                    return 3;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.PopUp:
                    return 4;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.BuntGroundBall:
                    return 5;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.BuntLineDrive:
                    return 6;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.BuntFlyBall:
                    return 7;
                case ThrowingRowGeneraL.AllBuntAndFlyBalls.BuntPopUp:
                    return 8;
                default:
                    // None
                    return (int)value + 20001;
            }
        }

        /// <summary>
        /// Orders throw types as Set, DpPivot, OnTheRun, FromTheGround, UnderhandToss,
        /// JumpOrOffBalance, numbered 0 to 5. None, -1, becomes 6 and so sorts last.
        /// </summary>
        public static int GetTypeSortIndex(this ThrowingRowGeneraL.ThrowTypeRow value)
        {
            switch (value)
            {
                case ThrowingRowGeneraL.ThrowTypeRow.Set:
                    return 0;
                case ThrowingRowGeneraL.ThrowTypeRow.DpPivot:
                    return 1;
                case ThrowingRowGeneraL.ThrowTypeRow.OnTheRun:
                    return 2;
                case ThrowingRowGeneraL.ThrowTypeRow.FromTheGround:
                    return 3;
                case ThrowingRowGeneraL.ThrowTypeRow.UnderhandToss:
                    return 4;
                case ThrowingRowGeneraL.ThrowTypeRow.JumpOrOffBalance:
                    return 5;
                default:
                    // None
                    return (int)value + 7;
            }
        }
        /// <summary>
        /// Positions sort by their own number 1 to 9, while CannotIdentify (0) moves to 10, after
        /// RightFielder. None stays -1 and so sorts first.
        /// </summary>
        public static int GetTypeSortIndex(this ThrowingRowGeneraL.ThrowPositionRow value)
        {
            switch (value)
            {
                case ThrowingRowGeneraL.ThrowPositionRow.CannotIdentify:
                    return (int)value + 10;
                default:
                    return (int)value;
            }
        }
        /// <summary>
        /// Same rule as for positions: NearMound 1 to NearRightField 8 keep their numbers,
        /// CannotIdentify moves to 10 and None stays at -1.
        /// </summary>
        public static int GetTypeSortIndex(this ThrowingRowGeneraL.AsCutoffYesRow value)
        {
            switch (value)
            {
                case ThrowingRowGeneraL.AsCutoffYesRow.CannotIdentify:
                    return (int)value + 10;
                default:
                    return (int)value;
            }
        }
    }
}
