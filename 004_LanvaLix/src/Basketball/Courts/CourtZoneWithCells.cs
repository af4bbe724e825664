/*
 * Named court zone with a points value and the grid cells it covers; the debugger shows name,
 * points and cell count.
 */
using System.Diagnostics;

namespace LanvaLix.Basketball.Courts
{
    [DebuggerDisplay("{Name}, {Points}, {Cells.Length}")]
    public class CourtZoneWithCells
    {
        public string Name { get; set; }

        public uint Points { get; set; }

        public CourtCell[] Cells { get; set; }
    }
}
