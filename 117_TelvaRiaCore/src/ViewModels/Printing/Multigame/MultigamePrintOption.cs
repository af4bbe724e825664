/*
 * A flag set of printable parts with one bit each, valued 1 through 256, so several can be
 * combined. For example, HeatMap | Zones16 is 1 + 4 = 5, and None (0) selects nothing.
 */
using System;

namespace TelvaRia.Core.ViewModels.Printing.Multigame
{
    [Flags]
    public enum MultigamePrintOption
    {
        None = 0,

        HeatMap = 1 << 0,
        Zones11 = 1 << 1,
        Zones16 = 1 << 2,
        Zones40 = 1 << 3,
        ShotsMap = 1 << 4,

        PlayersData = 1 << 5,
        DefendersData = 1 << 6,
        TypesData = 1 << 7,
        ShotsData = 1 << 8,
    }
}
