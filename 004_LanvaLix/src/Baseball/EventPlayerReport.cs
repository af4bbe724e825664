using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// A player found by an event report, with the key of its report row.
    /// </summary>
    public class EventPlayerReport<TPlayer> where TPlayer : BatballPlayer
    {
        public ReportId id { get; set; }
        public TPlayer Item { get; set; }
    }
}
