/*
 * Holds optional Skip and Take counts and one list of league names for a query.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball.PlayerMapingReports;
public class CollegeRecordsWithMoreThanOneRecordPerSeasonQuery
{
    public int? Skip { get; set; }

    public int? Take { get; set; }

    public List<string> Leagues { get; set; }
}
