/*
 * Lists the games view options and their display names.
 */
using System.ComponentModel.DataAnnotations;

namespace TelvaRia.Core.ViewModels.Filters.Games
{
    public enum GamesViewOption
    {
        None,

        [Display(Name = "Totals")]
        Totals,

        [Display(Name = "Margin")]
        Margin,

        [Display(Name = "Play Types")]
        PlayTypes,

        [Display(Name = "Shot Types")]
        ShotTypes,
        /// <summary>
        /// This shares value 2 with Margin, so the two compare equal, and formatting the value 2
        /// may give either name.
        /// </summary>
        [Display(Name = "Point Differential")]
        PointDifferential = Margin,
        /// <summary>
        /// The explicit 5 restarts the numbering after the alias, so PointsAllowed is 6 and
        /// TotalPoints is 7.
        /// </summary>
        [Display(Name = "Points Scored")]
        PointsScored = 5,
        [Display(Name = "Points Allowed")]
        PointsAllowed,
        [Display(Name = "Total Points")]
        TotalPoints,
    }
}
