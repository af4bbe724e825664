using System.Collections.Generic;

namespace LanvaLix.Editor {

    /// <summary>
    /// A capture event recorded locally, tied to a game, sport and video source.
    /// </summary>
    public class LocalCaptureEvent : ApiEntity {
        public Sport.GameRef GameRef { get; set; }
        public Sport.Sport Sport { get; set; }
        public Assets.VideoSource VideoSource { get; set; }
        /// <summary>
        /// Ids of instance events this capture covers.
        /// </summary>
        public List<string> InstanceEventIds { get; set; }
        /// <summary>
        /// Id of the event category of this capture.
        /// </summary>
        public string CategoryId { get; set; }
    }

}
