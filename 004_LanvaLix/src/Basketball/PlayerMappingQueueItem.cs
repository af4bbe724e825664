/*
 * Holds a player IID along with team, season and career ID strings, on top of ApiEntity.
 */
namespace LanvaLix.Basketball;

public class PlayerMappingQueueItem : ApiEntity
{
    public uint PlayerIid { get; set; }

    public string TeamId { get; set; }

    public string SeasonId { get; set; }

    public string CareerId { get; set; }
}
