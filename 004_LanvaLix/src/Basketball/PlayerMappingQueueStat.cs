/*
 * Holds three 64-bit player counts: players remaining, players updated in the last week and
 * players updated in the last 24 hours.
 */
namespace LanvaLix.Basketball;

public class PlayerMappingQueueStat
{
    public long PlayersRemaining { get; set; }

    public long PlayersUpdatedLastWeek { get; set; }

    public long PlayersUpdatedLast24Hours { get; set; }
}
