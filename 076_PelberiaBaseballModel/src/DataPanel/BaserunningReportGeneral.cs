/*
 * Groups the enums the baserunning report uses: one lists the report's rows, and the others list
 * baserunning attributes such as base, steal type, runner hold, throw accuracy, catch, tag attempt
 * and result description. The row enum and the attribute enums are numbered separately, so a value
 * can't be turned into the other by a cast.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel
{
    // ReSharper disable InconsistentNaming

    public class BaserunningReportGeneral
    {
        /// <summary>
        /// Rows run from 0 to 44 with no gaps, with None at -1. Each upper-case member is followed
        /// by the mixed-case rows that belong under it.
        /// </summary>
        public enum BaserunningReportRow
        {
            None = -1,
            OVERALL = 0,

            BASE = 1,

            BaseTypeNone = 2,

            /// <summary>
            /// Base rows are offset from BaseType: First is 3 here but 1 in BaseType, and
            /// BaseTypeNone is 2 while BaseType.None is 0.
            /// </summary>
            First = 3,
            Second = 4,
            Third = 5,
            Home = 6,

            OUTS = 7,
            Outs0 = 8,
            Out1 = 9,
            Outs2 = 10,

            STEALTYPE = 11,
            StealTypeUnknown = 12,
            StraightSteal = 13,
            DelayedSteal = 14,
            DoubleSteal = 15,
            DoubleStealLeadRunner = 16,
            DoubleStealTrailRunner = 17,

            FIRSTBASEMANHOLDINGRUNNER = 18,
            RunnerHoldUnknown = 19,
            OnTheBase = 20,
            InFrontOfRunner = 21,
            BehindRunner = 22,

            THROWACCURACY = 23,
            ThrowAccuracyUnknown = 24,
            NoThrow = 25,
            OnTarget = 26,
            WideLeft = 27,
            WideRight = 28,
            High = 29,
            Low = 30,
            NotOnTarget = 31,

            /// <summary>
            /// Only two reception rows exist, against the seven Catch values below.
            /// </summary>
            THROWRECEPTION = 32,
            ReceivedCleanly = 33,
            CatchMissed = 34,

            /// <summary>
            /// Tag rows are not in TagAttempt order: SweepTag is 41 here but 3 in TagAttempt, while
            /// ContinuousTag is 39 here and 5 there, so no fixed offset maps one onto the other.
            /// </summary>
            TAGATTEMPT = 35,
            TagAttemptUnknown = 36,
            NoneApplied = 37,
            StandardTag = 38,
            ContinuousTag = 39,
            QuickTag = 40,
            SweepTag = 41,

            /// <summary>
            /// Yes and No are 43 and 44 here, while ResultDescription numbers RunnerSlidingYes and
            /// RunnerSlidingNo as 13 and 14.
            /// </summary>
            SLIDING = 42,
            Yes = 43,
            No = 44
        }

        public enum BaseType
        {
            None = 0,
            First = 1, 
            Second = 2, 
            Third = 3, 
            Home = 4
        }

        public enum Catch
        {
            Unknown = 0, 
            ReceivedCleanly = 1, 
            Missed = 2, 
            MissedOffGlove = 3, 
            MissedInDirt = 4, 
            MissedBadThrow = 5, 
            MissedBadCatch = 6
        }

        public enum ResultDescription
        {
            CannotIdentify = 0, 
            PickOffAttemptSafeAtSameBase = 1, 
            PickOffAttemptOutAtSameBase = 2, 
            PickOffAttemptSafeAtNextBase = 3, 
            PickOffAttemptOutAtNextBase = 4, 
            AdvanceAttemptSafeAtSameBase = 5, 
            AdvanceAttemptOutAtSameBase = 6, 
            AdvanceAttemptSafeAtNextBase = 7, 
            AdvanceAttemptOutAtNextBase = 8, 
            DefensiveIndifferenceFirstBase = 9, 
            DefensiveIndifferenceSecondndBase = 10, 
            DefensiveIndifferenceThirdBase = 11, 
            DefensiveIndifferenceHomePlate = 12,
            RunnerSlidingYes = 13,
            RunnerSlidingNo = 14,
        }

        public enum RunnerHold
        {
            Unknown = 0, 
            HomePlateSide = 1, 
            CornersIn = 2, 
            BehindRunner = 3
        }

        public enum StealType
        {
            Unknown = 0, 
            StraightSteal = 1, 
            DelayedSteal = 2, 
            DoubleSteal = 3, 
            DoubleStealLeadRunner = 4, 
            DoubleStealTrainRunner = 5
        }

        public enum TagAttempt
        {
            Unknown = 0, 
            NoneApplied = 1, 
            StandardTag = 2, 
            SweepTag = 3, 
            QuickTag = 4, 
            ContinuousTag = 5
        }

        public enum ThrowAccuracy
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
    }
}
