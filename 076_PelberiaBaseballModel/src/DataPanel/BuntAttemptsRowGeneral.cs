namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// Row keys for the bunt attempts report; the upper-case members sit among their sub-rows in
    /// the same list.
    /// </summary>
    public class BuntAttemptsRowGeneral
    {
        public enum BuntAttemptsRow
        {
            /// <summary>
            /// -1 means no row is chosen; ToString in BuntAttemptsReportResult checks for it.
            /// </summary>
            None = -1,
            OVERALL = 0,
            OUTS = 1,
            Outs0 = 2,
            Out1 = 3,
            Outs2 = 4,
            RUNNERSONBASE = 5,
            BasesEmpty = 6,
            RunnersOn = 7,
            FirstBaseOnly = 8,
            FirstBaseAll = 9,
            FirstBaseSecondBase = 10,
            FirstBaseThirdBase = 11,
            SecondBaseOnly = 12,
            SecondBaseAll = 13,
            SecondBaseThirdBase = 14,
            ThirdBaseOnly = 15,
            ThirdBaseAll = 16,
            BasesLoaded = 17,
            RISP = 18,
            COUNT = 19,
            PitcherAhead = 20,
            HitterAhead = 21,
            HittersCount = 22,
            TwoStrikes = 23,
            TwoStrikesExcluding32 = 24,
            Even = 25,
            FirstPitch = 26,
            Count01 = 27,
            Count02 = 28,
            Count10 = 29,
            Count11 = 30,
            Count12 = 31,
            Count20 = 32,
            Count21 = 33,
            Count22 = 34,
            Count30 = 35,
            Count31 = 36,
            Count32 = 37,
            CONTACTMADE = 38,
            Yes = 39,
            BallInPlay = 40,
            FoulBall = 41,
            No = 42,
            Ball = 43,
            StrikeTaken = 44,
            StrikeSwinging = 45,
            BIPTYPE = 46,
            GroundBall = 47,
            Bunt = 48,
            OTHER = 49,
            LineDrive = 50,
            FlyBall = 51,
            Flare = 52,
            PopUp = 53,
            DIRECTION = 54,
            FirstBaseSide = 55,
            Middle = 56,
            ThirdBaseSide = 57
        }

        /// <summary>
        /// Here None is 0, unlike BuntAttemptsRow, so a default OutsRow means no outs row.
        /// </summary>
        public enum OutsRow
        {
            None = 0,
            Outs0 = 1,
            Out1 = 2,
            Outs2 = 3
        }
    }
}
