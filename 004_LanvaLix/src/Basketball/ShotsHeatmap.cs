/*
 * Shot heatmap as a list of cells sharing one cell side length; each cell carries an Idd value, an
 * index array whose first two entries the debugger view reads, and a shot count.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace LanvaLix.Basketball
{
    [DebuggerDisplay("CellSide: {CellSide}, Cells: {Cells.Count}")]
    public class ShotsHeatmap
    {
        public List<ShotCell> Cells { get; set; }

        public uint CellSide { get; set; }
    }

    [DebuggerDisplay("Index: {Index[0]}-{Index[1]}, ShotCounts: {ShotCounts}")]
    public class ShotCell
    {
        public uint Idd { get; set; }

        public uint[] Index { get; set; }

        public uint ShotCounts { get; set; }
    }
}
