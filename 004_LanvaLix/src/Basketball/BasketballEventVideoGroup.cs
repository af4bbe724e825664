/*
 * Groups video for sport events: a main event, related events, a content-group reference and a
 * list of video angles.
 */
using System.Collections.Generic;
using LanvaLix.Assets;
using LanvaLix.Sport;

namespace LanvaLix.Basketball {

    public class BasketballEventVideoGroup : ApiEntity {
        public SportEventRef Event { get; set; }
        public SportEventRef[] Events { get; set; }
        public DocumentRef ContentGroup { get; set; }
        public List<VideoAngle> Angles { get; set; }
    }

}
