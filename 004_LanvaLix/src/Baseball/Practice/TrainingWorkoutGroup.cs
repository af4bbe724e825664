using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Practice
{
    /// <summary>
    /// One group of a practice session: its players, labels and the assets recorded for it.
    /// </summary>
    public class TrainingWorkoutGroup : ApiEntity
    {
        public PracticeSession Session { get; set; }
        public int Index { get; set; }
        public List<BatballPlayer> Players { get; set; }
        public List<TrainingWorkoutLabel> Labels { get; set; }
        public List<string> AssetIds { get; set; }
    }
}
