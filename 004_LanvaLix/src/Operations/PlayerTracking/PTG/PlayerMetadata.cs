/*
 * A flat record linking a player id to a team id, a name and a jersey string.
 */
namespace LanvaLix.Operations.PlayerTracking.PTG;

public class PlayerMetadata
{
    public string PlayerId { get; set; }
    public string TeamId { get; set; }
    public string PlayerName { get; set; }
    public string JerseyNumber { get; set; }
}
