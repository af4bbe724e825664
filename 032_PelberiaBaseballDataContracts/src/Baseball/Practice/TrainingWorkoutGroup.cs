using System.Collections.Generic;
using Pelberia.Baseball.DataContracts.Sport;

namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
    /// <summary>
    /// A numbered group of players inside one practice session, with its own labels and assets.
    /// </summary>
    public class TrainingWorkoutGroup : ApiEntity
    {
        public PracticeSession Session { get; set; }
        public int Index { get; set; }
        public List<BatballPlayer> Players { get; set; }
        public List<TrainingWorkoutLabel> Labels { get; set; }
        /// <summary>
        /// Holds asset ids only, not asset objects.
        /// </summary>
        public List<string> AssetIds { get; set; }
    }
}
