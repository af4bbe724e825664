/*
 * Five shot chart court variants, each numbered in its member name.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

public enum ShotChartCourt
{
    Chart0NbaCourt,
    Chart1FibaCourt,
    Chart2Fiba2009Court,
    Chart3College,
    Chart4HighSchool
}
