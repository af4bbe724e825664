/*
 * Creates the single overall placeholder for the games report, synchronously.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface IGamesPlaceholderFactory
{
    TagPlaceholder CreateOverallGames();
}
