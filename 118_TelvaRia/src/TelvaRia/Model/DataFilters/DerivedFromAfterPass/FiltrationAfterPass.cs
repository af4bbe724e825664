/*
 * Play types with display labels. The values are fixed, non-sequential numbers, and 0 names no
 * member.
 */
using System.ComponentModel.DataAnnotations;
using TelvaRia.Model.Games;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass;

public enum FiltrationAfterPass
{
    [Display(Name = "Cut")]
    Cut = 3,

    [Display(Name = "Spot Up")]
    SpotUp = 400,

    [Display(Name = "Slips")]
    Slips = 253,

    [Display(Name = "Rolls")]
    Rolls = 252,

    [Display(Name = "Pops")]
    Pops = 239,
}
