/*
 * Describes one built-in report by its name, key and sorting flag, and loads its ranked tag
 * placeholders asynchronously.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface ICustomReportTagFactory
{
    string GetName();
    string GetKey();
    bool GetIsSortingEnabled();

    Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags();
}
