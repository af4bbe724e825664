/*
 * Holds a season's date range and default flag; Title turns a 2023 start and 2024 end into
 * "2023-24", or reads "All Seasons" when Year is 0.
 */
using System;

namespace HeatMap.Model.Entities;

public class SportSeason
{
    public uint Year { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsDefault { get; set; }

    public string Title => Year != 0 ? $"{StartDate.Year}-{EndDate.Year.ToString().Substring(2)}" :
        "All Seasons";
}
