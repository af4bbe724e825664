/*
 * Creates the two cumulative box score placeholders, the main one and the non-possession free
 * throws one, synchronously.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface ICumulativeBoxScoreTagsPlaceholderFactory
{
    TagPlaceholder CreateMain();
    TagPlaceholder CreateNonPossessionFreeThrow();
}
