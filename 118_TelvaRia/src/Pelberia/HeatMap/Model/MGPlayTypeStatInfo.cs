/*
 * Field-goal statistics for one play type, whose label becomes both Name and PlayType.
 */
using HeatMap.Model.Entities;

namespace Pelberia.HeatMap.Model
{
    public class MGPlayTypeStatInfo : MGFGPStatInfoBase
    {
        public MGPlayTypeStatInfo(string playType) : base(playType)
        {
            PlayType = playType;
        }

        public string PlayType { get; private set; }
    }
}
