/*
 * Clip from a live game that carries the game, sport, league and event, both teams, the video
 * angles, an order value and its creation time.
 */
using System;

namespace LanvaLix.Editor {

    public class LiveGameClip : ApiEntity {
        public LiveGameRef Game { get; set; }
        public DocumentRef Sport { get; set; }
        public MonikerRef League { get; set; }
        public Sport.SportEventRef Event { get; set; }
        public LiveTeamRef AwayTeam { get; set; }
        public LiveTeamRef HomeTeam { get; set; }
        public Assets.VideoAngle[] VideoAngles { get; set; }
        public int Order { get; set; }
        public DateTime Created { get; set; }
    }

}
