/*
 * Play types with display labels and fixed, non-sequential values. 0 names no member.
 */
using System.ComponentModel.DataAnnotations;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass;

public enum FiltrationDerivedFrom
{
    [Display(Name = "Pick and Roll")]
    PickAndRoll = 137,

    [Display(Name = "Isolation")]
    Isolation = 51,

    [Display(Name = "Postup")]
    Postup = 260,
}
