/*
 * Builds report names that do not clash with an existing list, either through localized copy-title
 * formats with a counter or by appending " #n" to the name. Existing names are compared with a "*
 * " prefix, and GetUniqueCopyName also compares them as they stand.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.Core.Services.ReportNaming;

public class ReportNamingService : IReportNamingService
{
    private const char Prefix = '#';

    private string GetNameWithoutNumber(string name)
    {
        int indexOfPrefix = name.LastIndexOf(Prefix);

        // For "Game #2" the '#' is at index 5, so the result is "Game" and the space before it is
        // also dropped. A '#' at index 2 or lower leaves the name unchanged.
        return indexOfPrefix > 2 ? name.Substring(0, indexOfPrefix - 1) : name;
    }

    public string GetUniqueReportName(string name, IEnumerable<string> reports)
    {
        string uniqueReportName;
        // The counter starts at 1, so the numbered format is always used here. Only names listed
        // with a "* " prefix count as taken.
        var i = 1;
        name = GetNameWithoutNumber(name);

        do
        {
            uniqueReportName = GetReportNameWithNumber(name, i++);
        }
        while (reports.Any(a => a == "* " + uniqueReportName));

        return uniqueReportName;
    }

    public string GetReportNameWithNumber(string name, int reportNumber = 0)
    {
        return reportNumber != 0 ?
            string.Format(Master.CopyReportNameWithNumberTitle, name, reportNumber) :
            string.Format(Master.CopyReportNameTitle, name, reportNumber);
    }

    public string GetUniqueCopyName(string name, IEnumerable<string> reports)
    {
        string uniqueReportName;
        IEnumerable<string> matchingReports = reports.Where(w => w.Contains(name));
        var i = 0;

        do
        {
            // The first try is the bare name, then "name #1", "name #2" and so on until nothing
            // matches.
            uniqueReportName = $"{name}{(i > 0 ? $" {Prefix}{i}" : string.Empty)}";
            i++;
        }
        while (matchingReports.Any(a => a == "* " + uniqueReportName || a == uniqueReportName));

        return uniqueReportName;
    }
}
