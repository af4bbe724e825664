using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

namespace Pelberia.Client.Controls.ShotChart;

public static class ShotChartCourtExtensions
{
    /// <summary>
    /// The short name the court view prints in its corner.
    /// </summary>
    public static string ToAbbreviation(this ShotChartCourt court) => court switch
    {
        ShotChartCourt.Chart0NbaCourt => "NBA",
        ShotChartCourt.Chart1FibaCourt => "FIBA",
        ShotChartCourt.Chart2Fiba2009Court => "FIBA 09",
        ShotChartCourt.Chart3College => "NCAA",
        ShotChartCourt.Chart4HighSchool => "HS",
        _ => court.ToString(),
    };
}
