/*
 * Creates the single overall placeholder for the lineups report, synchronously.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface ILineupsPlaceholderFactory
{
    TagPlaceholder CreateOverallLineups();
}
