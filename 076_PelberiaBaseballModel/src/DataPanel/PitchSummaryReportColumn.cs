/*
 * There is no None member, so Total is 0 and the default; the twelve counts follow the count
 * situations.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum PitchSummaryReportColumn
{
    Total,
    PitcherAhead, HitterAhead, HittersCount, Even, Strikes2, Strikes2Excluding32, FPS,
    Count00, Count01, Count02, Count10, Count11, Count12, Count20, Count21, Count22, Count30, Count31, Count32,
}
