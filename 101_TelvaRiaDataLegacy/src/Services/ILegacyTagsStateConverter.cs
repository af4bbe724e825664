/*
 * Converts a list of legacy expression placeholders into tag placeholder states, resolving filters
 * against the given team filter selection.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using TelvaRia.Model.Legacy.DataFilters.Persistance;

namespace TelvaRia.Data.Legacy.Services;

public interface ILegacyTagsStateConverter
{
    Task<TagPlaceholderState[]> ConvertTagsState(
        List<ExpressionPlaceholder> expressionPlaceholders,
        TeamFilterSelectionState teamFilter
    );
}
