/*
 * One fielder's handling of the ball in a play, ordered by TouchOrder: where it happened, how the
 * ball was fielded, thrown, received or tagged, any error, and links to adjacent touches.
 */
using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Touch
    {
        public int TouchOrder { get; set; }
        public LineupEntry Fielder { get; set; }
        public RunnerLocation NearBase { get; set; }
        public Position NearPosition { get; set; }
        public Fielded Fielded { get; set; }
        public Thrown Thrown { get; set; }
        public Received Received { get; set; }
        public Tagged Tagged { get; set; }
        public TouchAttribute TouchAttribute { get; set; }
        public FieldingError Error { get; set; }
        public List<LanvaLix.Baseball.TouchAttribute> LegacyTouchAttributes { get; set; }
        /// <summary>
        /// Previous and Next hold only a TouchRef carrying the fielder's Position, not full Touch
        /// objects, so touches never reference one another directly.
        /// </summary>
        public TouchRef? Previous { get; set; }
        public TouchRef? Next { get; set; }
    }
}
