/*
 * Lists distance filter bands; each Display attribute gives the label shown for a member, such as
 * "Long 3 Pts" for Long3pt.
 */
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Basketball
{
    public enum FiltrationDistancetype
    {
        [Display(Name = "None")]
        None = 0,

        [Display(Name = "Long 3 Pts")]
        Long3pt = 1,

        [Display(Name = "Medium 17 to < 3 Pts")]
        Medium17to3pt = 2,

        [Display(Name = "Short to 17")]
        Shortto17 = 3
    }
}
