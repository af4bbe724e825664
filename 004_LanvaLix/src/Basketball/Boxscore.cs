/*
 * Boxscore entity that ties one player to a league, season, competition, team and game, with its
 * statistics held in a PbpReportData and an optional home flag.
 */
namespace LanvaLix.Basketball {

    public class Boxscore : ApiEntity {
        public MonikerRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public BasicMonikerRef Comp { get; set; }
        public MonikerRef Team { get; set; }
        public Sport.GameRef Game { get; set; }
        public BasicMonikerRef Player { get; set; }
        public PbpReportData Data { get; set; }
        public bool? Ishome { get; set; }
    }

}
