/*
 * Copies a tag placeholder's fields into a RankedTagPlaceholder, defaulting to rank Zero and no
 * arbitrary order number.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Core.Enums;
using TelvaRia.Core.Services.Tags;

namespace TelvaRia.Core.Extensions;

public static class PlaceholderExtensions
{
	public static RankedTagPlaceholder ToRankedPlaceholder(this TagPlaceholder placeholder,
		PlaceholderRank rank = PlaceholderRank.Zero, int? arbitraryOrderNumber = null)
		=> new(rank, placeholder.Name, placeholder.ReportExpression, placeholder.Grouping, placeholder.GenerationStageType, placeholder.WithAdditionalStats, arbitraryOrderNumber);
}
