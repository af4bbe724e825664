/*
 * Defense types with display labels. Values start at 1, so 0 names no member.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelvaRia.Model.DataFilters.DefenseHalfCourt;

public enum FiltrationDefenseHalfCourt
{
    [Display(Name = "vs. Zone")]
    Zone = 1,

    [Display(Name = "vs. Man")]
    Man = 2,

    [Display(Name = "vs. Press")]
    Press = 3,

    [Display(Name = "Hard Double")]
    HardDouble = 4,

    [Display(Name = "Trap")]
    Trap = 5,
}
