/*
 * Request shape naming a shared game, its home and away team ids, and a custom owner.
 */
namespace LanvaLix.Sport
{
    public class CopyGame
    {
        public string SharedGameId { get; set; }
        public string HomeTeamId { get; set; }
        public string AwayTeamId { get; set; }
        public OwnerRef CustomOwner { get; set; }
    }
}
