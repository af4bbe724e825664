/*
 * Outcomes of a shot or possession used as filter values, numbered 1 to 12, each with a display
 * name. Some members also carry a PCLAFilter or MGSCFilter marker attribute.
 */
namespace TelvaRia.Model.DataFilters.ShotResults;

using System.ComponentModel.DataAnnotations;
using TelvaRia.Model.Utilities;

public enum FiltrationShotResult
{
    /// <summary>
    /// Six members carry PCLAFilter: Plus0, the two foul-on-make results, Turnover, Foul and
    /// NonShootingFoul.
    /// </summary>
    [Display(Name = "+0")]
    [PCLAFilter]
    Plus0 = 1,
    [Display(Name = "+1")]
    Plus1 = 2,
    [Display(Name = "Miss 2 Pts")]
    Miss2Pts = 3,
    [Display(Name = "Make 2 Pts")]
    Make2Pts = 4,
    [Display(Name = "Make 2 Pts Foul")]
    [PCLAFilter]
    Make2PtsFoul = 5,
    [Display(Name = "Miss 3 Pts")]
    Miss3Pts = 6,
    [Display(Name = "Make 3 Pts")]
    Make3Pts = 7,
    [Display(Name = "Make 3 Pts Foul")]
    [PCLAFilter]
    Make3PtsFoul = 8,
    [Display(Name = "Turnover")]
    [PCLAFilter]
    Turnover = 9,
    [Display(Name = "Foul")]
    [PCLAFilter]
    Foul = 10,
    [Display(Name = "Non-Shooting Foul")]
    [PCLAFilter]
    NonShootingFoul = 11,
    /// <summary>
    /// This is the only member marked with MGSCFilter.
    /// </summary>
    [Display(Name = "Blocked Shot")]
    [MGSCFilter]
    BlockedShot = 12
}
