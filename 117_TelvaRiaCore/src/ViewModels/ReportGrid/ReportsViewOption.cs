/*
 * Lists the ways a report grid can show its statistics, each labelled through the DataAnnotations
 * Display attribute; None carries no label.
 */
using System.ComponentModel.DataAnnotations;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public enum ReportsViewOption
    {
        None,
        [Display(Name = "Totals")]
        Totals,
        [Display(Name = "Per Game")]
        PerGame,

        [Display(Name = "Per 100 Poss.")]
        PerPossessions100,

        [Display( Name = "Shot Types")]
        ShotTypes,
        [Display(Name = "Percentages")]
        Percentages,
    }
}
