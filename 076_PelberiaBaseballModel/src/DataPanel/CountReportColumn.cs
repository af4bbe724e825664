/*
 * Count report columns: Total, the lead situations, strikes 0 to 2, then each ball-strike count
 * from 0-0 to 3-2.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum CountReportColumn
{
    None,
    Total,
    HitterAhead,
    Even,
    PitcherAhead,
    Strikes0,
    Strikes1,
    Strikes2,
    Count00,
    Count01,
    Count02,
    Count10,
    Count11,
    Count12,
    Count20,
    Count21,
    Count22,
    Count30,
    Count31,
    Count32,
}
