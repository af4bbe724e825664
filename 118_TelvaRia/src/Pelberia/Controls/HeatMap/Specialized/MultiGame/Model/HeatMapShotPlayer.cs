/*
 * Holds one player's identity and builds display text from the player's number and name.
 */
namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
    public class HeatMapShotPlayer
    {
        public string Name { get; set; }
        public uint iPlayerId { get; set; }
        public uint iTeamId { get; set; }
        public uint iNumber { get; set; }
        public string strFirstName { get; set; }
        public string strLastName { get; set; }
        public string strTeamName { get; set; }

        public string PlayerName => strFirstName + " " + strLastName;

        /// <summary>
        /// When both name parts are null, this shows just the number. Otherwise single-digit
        /// numbers get an extra space so names line up: number 7, first "F", last "L" gives "#7  F
        /// L", and 23 gives "#23 F L".
        /// </summary>
        public string PlayerNumberName => strFirstName == null && strLastName == null ? iNumber.ToString() : "#" + ((iNumber > 9 ? iNumber.ToString() : iNumber.ToString() + " ") + " " + (!string.IsNullOrEmpty(strFirstName) ? strFirstName + " " : "") + strLastName);

        public override string ToString()
        {
            return PlayerNumberName;
        }
    }

}
