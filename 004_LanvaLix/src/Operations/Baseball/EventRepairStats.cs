/*
 * Counts what a repair changed, as a total and by game, by lineup reference and by each player
 * field of the baseball EventGroup, with a final counter for all other references.
 */
namespace LanvaLix.Operations.Baseball;

public class EventRepairStats
{
    public long TotalAffected { get; set; }
    public long GamesAffected { get; set; }
    public long LineupReferencesAffected { get; set; }
    public long BattersAffected { get; set; }
    public long PitchersAffected { get; set; }
    public long On1BAffected { get; set; }
    public long On2BAffected { get; set; }
    public long On3BAffected { get; set; }
    public long PrevOn1BAffected { get; set; }
    public long PrevOn2BAffected { get; set; }
    public long PrevOn3BAffected { get; set; }
    public long OnDeckAffected { get; set; }
    public long FieldersAffected { get; set; }
    public long OtherReferencesAffected { get; set; }
}
