/*
 * Declares the two selector enums that name a bunt attempts report row: the situation row and the
 * outs split. Every member has an explicit number, so a stored or cast integer maps to a member by
 * that number, not by its place in the list.
 */
namespace Pelberia.Baseball.Model.DataPanel
{
    public class BuntAttemptsRowGeneral
    {
        /// <summary>
        /// The numbers run without gaps from -1 to 82. None is -1, so this enum's default value 0
        /// is OVERALL, not None, and an unset field reads as the overall row. Changing any number
        /// changes what every stored number means.
        /// </summary>
        public enum BuntAttemptsRow
        {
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
            ThirdBaseSide = 57,

            // Rows the bunt attempts report fills (075): runner situations by outs, contact by the
            // fielder who played the ball, ball-in-play types and directions.
            RunnerOnBase1stOuts0 = 58,
            RunnerOnBase1stOuts1 = 59,
            RunnerOnBase1stOuts2 = 60,
            RunnerOnBase2ndOuts0 = 61,
            RunnerOnBase2ndOuts1 = 62,
            RunnerOnBase2ndOuts2 = 63,
            RunnerOnBase3rdOuts0 = 64,
            RunnerOnBase3rdOuts1 = 65,
            RunnerOnBase3rdOuts2 = 66,
            ContactMade_1b = 67,
            ContactMade_2b = 68,
            ContactMade_3b = 69,
            ContactMade_ss = 70,
            ContactMade_c = 71,
            ContactMade_p = 72,
            BipType = 73,
            BipType_p = 74,
            BipType_in = 75,
            BipType_bn = 76,
            BipType_im = 77,
            BipType_bl = 78,
            BipType_f = 79,
            Direction = 80,
            Direction_left = 81,
            Direction_right = 82
        }

        /// <summary>
        /// Here None is 0, so the default value is None. Outs0, Out1 and Outs2 are 1 to 3 in this
        /// enum but 2 to 4 in BuntAttemptsRow, so converting between the two enums by number shifts
        /// the meaning. For example, OutsRow value 1 cast to BuntAttemptsRow gives OUTS, not Outs0.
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
