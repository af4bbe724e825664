/*
 * Drive directions used as filter values, with explicit values 20 to 22 and display names.
 */
namespace TelvaRia.Model.DataFilters.PlayTypesDriveDirections;

using System.ComponentModel.DataAnnotations;

public enum FiltrationDriveDirection
{
    [Display(Name = "Drive Left")]
    DrivesLeft = 20,
    [Display(Name = "Drive Right")]
    DrivesRight = 21,
    [Display(Name = "Drive Straight")]
    DrivesStraight = 22
}
