/*
 * Lists possession outcomes a filter can pick. Each has a Display name for the user interface and
 * an explicit number from 0 to 11.
 */
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Basketball
{
    public enum FiltrationResulttype
    {
        [Display(Name = "None")]
        None = 0,

        [Display(Name = "+0")]
        Plus0 = 1,

        [Display(Name = "+1")]
        Plus1 = 2,

        [Display(Name = "Miss 2 Pts")]
        Miss2Pts = 3,

        [Display(Name = "Make 2 Pts")]
        Make2Pts = 4,

        /// <summary>
        /// A made two with a foul is its own value, distinct from Make2Pts at 4.
        /// </summary>
        [Display(Name = "Make 2 Pts Foul")]
        Make2PtsFoul = 5,

        [Display(Name = "Miss 3 Pts")]
        Miss3Pts = 6,

        [Display(Name = "Make 3 Pts")]
        Make3Pts = 7,

        [Display(Name = "Make 3 Pts Foul")]
        Make3PtsFoul = 8,

        [Display(Name = "Turnover")]
        Turnover = 9,

        [Display(Name = "Foul")]
        Foul = 10,

        /// <summary>
        /// NonShootingFoul (11) is a separate value from Foul (10), so a check for one misses the
        /// other.
        /// </summary>
        [Display(Name = "Non-Shooting Foul")]
        NonShootingFoul = 11
    }
}
