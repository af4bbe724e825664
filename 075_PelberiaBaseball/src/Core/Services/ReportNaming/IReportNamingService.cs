/*
 * Produces report names: a name unique within a given set, a numbered name, or a unique copy name.
 */
namespace Pelberia.Baseball.Core.Services.ReportNaming;

public interface IReportNamingService
{
    string GetUniqueReportName(string name, IEnumerable<string> reports);
    /// <summary>
    /// reportNumber defaults to 0.
    /// </summary>
    string GetReportNameWithNumber(string name, int reportNumber = 0);
    string GetUniqueCopyName(string name, IEnumerable<string> reports);
}
