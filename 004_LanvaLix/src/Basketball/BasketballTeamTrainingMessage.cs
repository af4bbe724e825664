/*
 * Training message for teams, scoped by league, conference and division, made of a header plus
 * text placed before and after a link.
 */
namespace LanvaLix.Basketball {

    public class BasketballTeamTrainingMessage : ApiEntity {
        public MonikerRef League { get; set; }
        public MonikerRef Conference { get; set; }
        public MonikerRef Division { get; set; }
        public string Header { get; set; }
        public string PreLinkMessage { get; set; }
        public string PostLinkMessage { get; set; }
    }

}
