/*
 * Per-league visibility switch for team training links.
 */
namespace LanvaLix.Basketball {

    public class BasketballTeamTrainingLinkVisibility : ApiEntity {
        public MonikerRef League { get; set; }
        public bool IsVisible { get; set; }
    }

}
