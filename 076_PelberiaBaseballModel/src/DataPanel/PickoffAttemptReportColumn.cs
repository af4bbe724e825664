/*
 * Pickoff-attempt columns: AllPitches, then columns by outs, then by ball-strike count, then by
 * count situation from Total to FPS.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum PickoffAttemptReportColumn
{
    None,
    AllPitches,
    Outs0, Out1, Outs2,
    Count00, Count01, Count02, Count10, Count11, Count12, Count20, Count21, Count22, Count30, Count31, Count32,
    Total, PitcherAhead, HitterAhead, HittersCount, Even, Strikes2, Strikes2Excluding32, FPS,
}
