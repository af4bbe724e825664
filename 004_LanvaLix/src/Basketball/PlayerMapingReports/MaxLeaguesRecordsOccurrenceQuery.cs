/*
 * Holds optional Skip and Take counts, a list of league names and a limit on occurrences.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball.PlayerMapingReports;
public class MaxLeaguesRecordsOccurrenceQuery
{
    public int? Skip { get; set; }

    public int? Take { get; set; }

    public List<string> Leagues { get; set; }

    /// <summary>
    /// Starts at 6 on each new instance, but it is nullable, so a caller can still set it to null.
    /// </summary>
    public int? MaxOccurrence { get; set; } = 6;
}
