/*
 * Nests two enums for data-panel rows: one for pitch types and one for zone or AVG/SLG/BABIP
 * choices.
 */
namespace Pelberia.Baseball.Model.DatePanel
{
    public class RowsEnum
    {
        /// <summary>
        /// Members take their explicit numbers, not their declaration order: Overall is -1, below
        /// None at 0, and FourSeam is 8 even though it is listed before EephusPitch at 5.
        /// </summary>
        public enum PitchTypeEightRow
        {
            Overall = -1,
            None = 0,
            Unknown = 1,
            FourSeam = 8,
            EephusPitch = 5,
            TwoSeam = 15,
            Changeup = 2,
            Cutter = 4,
            Curveball = 3,
            Fastball = 6,
            Forkball = 7,
            KnuckleCurve = 9,
            Knuckleball = 10,
            Screwball = 11,
            Sinker = 12,
            Slider = 13,
            Splitter = 14,
        }

        public enum ZoneAVG
        {
            InZone = 1,
            OutOfZone = 2,
            AVG = 11,
            SLG = 22,
            BABIP = 33,
        }
    }
}
