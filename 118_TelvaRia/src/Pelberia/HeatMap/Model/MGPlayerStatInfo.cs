/*
 * Field-goal statistics for one player, named after that player and reporting the player's team
 * name.
 */
using HeatMap.Model;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace Pelberia.HeatMap.Model
{
    public class MGPlayerStatInfo : MGFGPStatInfoBase
    {
        public HeatMapShotPlayer Player { get; private set; }

        public string TeamName
        {
            get
            {
                return Player.strTeamName;
            }
        }

        /// <summary>
        /// player must be non-null, since its Name is read in the base call.
        /// </summary>
        public MGPlayerStatInfo(HeatMapShotPlayer player)
            : base (player.Name)
        {
            Player = player;
        }
    }
}
