/*
 * Post-up drive options used as filter values, with explicit values 19 and 18 and display names.
 */
namespace TelvaRia.Model.DataFilters.PlayTypesDriveDirections;

using System.ComponentModel.DataAnnotations;

public enum FiltrationPostUp
{
    [Display(Name = "Drive Middle")]
    DriveMiddle = 19,
    [Display(Name = "Drive Baseline")]
    DriveBaseline = 18
}
