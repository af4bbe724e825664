/*
 * Moniker reference to a team, extended with the team's full name.
 */
namespace LanvaLix.Editor {

    public class LiveTeamRef : MonikerRef {
        public string FullName { get; set; }
    }
}
