/*
 * Filter entry for one lineup player: name, number, id, on-court and off-court flags, and a flag
 * marking the defensive side.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class LineupTracker : SynergyDataFilterEntity
    {
        public bool Defensive { get; set; }
        public string PlayerName { get; set; }
        public int Number { get; set; }
        public bool OnCourt { get; set; }
        public bool OffCourt { get; set; }
        public string Id { get; set; }

        public LineupTracker() { }
    }
}
