/*
 * Sets up the 3P% percentage column from a stat name and two tag node ids, and adds a left cell
 * border.
 */
using Pelberia.Client.Reporting.Generating;

namespace Pelberia.Editor.ViewModel.Model;

internal class Basketball3FGPercentageBoxScoreStat : PercentageBoxScoreStat
{
    public Basketball3FGPercentageBoxScoreStat()
        : base("3P%",
               "5e456a24cdfb44a81c4b2c42",
               "5eda1554165011a898464675")
    {
        CellBorderStyle |= ReportCellBorderStyle.LeftBorder;
    }
}
