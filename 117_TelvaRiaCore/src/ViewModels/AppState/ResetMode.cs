/*
 * Lists the reset choices: none, filters only, reports only, or all. Display names give the UI
 * labels.
 */
using System.ComponentModel.DataAnnotations;

namespace TelvaRia.Core.ViewModels.AppState
{
    public enum ResetMode
    {
        [Display(Name = "None")]
        None,

        [Display(Name = "Filters only")]
        FiltersOnly,

        [Display(Name = "Reports only")]
        ReportsOnly,

        [Display(Name = "All")]
        All
    }
}
