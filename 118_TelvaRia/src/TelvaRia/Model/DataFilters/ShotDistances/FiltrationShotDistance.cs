/*
 * Shot distance bands used as filter values; the Display Order puts the short band first, the
 * reverse of the numeric values.
 */
namespace TelvaRia.Model.DataFilters.ShotDistances;

using System.ComponentModel.DataAnnotations;

public enum FiltrationShotDistance
{
    [Display(Name = "Long 3 Pts", Order = 3)]
    Long3pt = 1,
    [Display(Name = "Medium 17 to < 3 Pts", Order = 2)]
    Medium17to3pt = 2,
    [Display(Name = "Short to 17", Order = 1)]
    Shortto17 = 3
}
