/*
 * Carries optional Skip and Take counts and two separate league name lists, one professional and
 * one college, for one report request.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball.PlayerMapingReports;
public class CollegeRecordsAfterProfessionalQuery
{
    public int? Skip { get; set; }

    public int? Take { get; set; }
    public List<string> ProLeagues { get; set; }
    public List<string> CollegeLeagues { get; set; }
}
