using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;

namespace Pelberia.Baseball.Model.Persistance;

/// <summary>
/// The rows chosen in the stats tables of a chart, one array a table; a table with no choice holds
/// its type's default value.
/// </summary>
public class SelectedRowsTableState
{
    public PitchTypeBS[] PitchTypeBS { get; set; }

    public PitchResult[] PitchResult { get; set; }

    public BipType[] BipType { get; set; }

    public BipResult[] BipResult { get; set; }

    public NonBipResult[] NonBipResult { get; set; }

    public BuntBipType[] BuntBipType { get; set; }
}

/// <summary>
/// The areas chosen on the zone, spray and infield spray charts and the ids of the pitches chosen.
/// </summary>
public class SelectedPitchesState
{
    public double[] SavedAreaSelectionsZone { get; set; }

    public double[] SavedAreaSelectionsSpray { get; set; }

    public double[] SavedAreaSelectionsInfieldSpray { get; set; }

    public string[] SelectedPitchesById { get; set; }
}
